/*
 * Runs a play session: it sets up the section chain and the starting dango stack, converts grid
 * coordinates to scene positions, and handles pause, death, revive and results UI. The static
 * areas list is shared by Visit, NewMapArea and DestroyArea. Start clears it, so earlier scene
 * loads leave no stale sections. Sections are created through MapArea.Extend, which calls
 * NewMapArea, and that call also culls sections left far behind the camera. Dangos are created
 * through NewDango, both when sections fill their cells and when the stack is built or revived.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MapSystem : MonoBehaviour {
	public static MapSystem instance;
	private static float blockHeight = 70f / 143f;
	private static float blockTan = 80f / 143f;
	
	private static List<MapArea> areas = new List<MapArea>();
	
	public GameObject mapArea;
	public GameObject[] dangoPrefab;

	public static int frame = 0, fps = 30;
	
	public GameObject dangoStackPrefab;
	public DangoStack dangoStack;
	
	public GameObject mapAreaPrefab;

	public GameObject coinPrefab;

	public GameObject descPanel;
	public GameObject diePanel;
	public Text diePriceText;
	public GameObject pauseButton;

	public GameObject countDownText;

	public GameObject coloring;

	// Use this for initialization
	void Start () {

		if (SaveData.seOn) {
			GameData.buttonAudio = GameObject.Find("AudioButton").GetComponent<AudioSource>();
		}

		instance = this;
		areas.Clear();

		GameData.vanProb = 0f;
		GameData.marshProb = 0f;

		int advantage = GameData.advantageData.GetInt(SaveData.randAdvantage, "type");
		int para = GameData.advantageData.GetInt(SaveData.randAdvantage, "para");

		if (advantage == 4) GameData.vanProb = para / 100.0f;
		// Advantage types 4 and 5 set the random dango odds that MapArea.Init reads, so these must
		// be set before any section is created.
		if (advantage == 5) GameData.marshProb = para / 100.0f;

		MapArea area = Instantiate(mapArea, transform).GetComponent<MapArea>();
		areas.Add(area);
		area.Init(1001, new int[3] { 0, 0, 0 });
		
		// Chains four random sections after the first, each attached to the previous one's exit.
		MapArea newMapArea = area.ExtendR();
		newMapArea.ExtendR();
		newMapArea.nextArea.ExtendR();
		newMapArea.nextArea.nextArea.ExtendR();
		
		Dango curDango = null;
		int height = 0;

		List<int> initStack = GameData.initStack;
		Debug.Log(initStack.Count);
		// Builds the stack from the last initStack entry upward at cell (1,0), with each dango
		// parented to the one below. initStack must hold at least one entry, since curDango.root
		// is read after the loop.
		for (int i = initStack.Count - 1; i >= 0; i--) {
			if (curDango == null) {
				curDango = NewDango(area, initStack[i], 1, 0, height, null);
			} else {
				Dango olddango = curDango;
				curDango = NewDango(area, initStack[i], 1, 0, height, olddango);
				curDango.transform.parent = olddango.transform;
			}

			height += 1;
		}

		GameObject dangostack = Instantiate(dangoStackPrefab, transform);
		dangoStack = dangostack.GetComponent<DangoStack>();
		dangoStack.Init(area, 1, 0, height, curDango.root);

		GameData.isPause = 0;
		GameData.score = 0;
		GameData.thisExp = 0;
		GameData.thisCoin = 0;

	}

	void Update () {
		// The frame count advances only while the game is unpaused.
		if (GameData.isPause == 0) frame++;
	}

	/// <summary>
	/// The i and j axes run diagonally on screen and k raises the position. For example, (1,0,0)
	/// maps to about (1.43, -0.8, -1.43). Higher k and i give a lower z, which places them nearer
	/// the camera.
	/// </summary>
	public static Vector3 IJK2XYZ(Vector3 ijk) {
		float i = ijk.x, j = ijk.y, k = ijk.z;
		return new Vector3((i + j) * 1 * 143f / 100, ((j - i) * blockTan + k * blockHeight) * 143f / 100, (-(i - j) * 1 - k * 2) * 143f / 100);
	}

	/// <summary>
	/// Converts a section-local cell into shared grid coordinates before projecting it.
	/// </summary>
	public static Vector3 IJK2XYZ2(Vector3 ijk, MapArea area) {
		return IJK2XYZ(new Vector3(ijk.x + area.anchor[0] - area.startPoint[0], ijk.y + area.anchor[1] - area.startPoint[1], ijk.z + area.anchor[2] - area.startPoint[2]));
	}

	/// <summary>
	/// Converts a point to shared coordinates, then into each section's local coordinates, and
	/// returns the first section containing it. Because of this, list order decides overlaps.
	/// Point(null,0,0) means no section contains it.
	/// </summary>
	public static Point Visit(Point p) {
		foreach (MapArea area in areas) {
			int i = p.i + p.inArea.anchor[0] - p.inArea.startPoint[0] - area.anchor[0] + area.startPoint[0];
			int j = p.j + p.inArea.anchor[1] - p.inArea.startPoint[1] - area.anchor[1] + area.startPoint[1];

			if (i >= 0 && i < area.areaHeight && j >= 0 && j < area.areaWidth) {
				return new Point(area, i, j);
			}
		}

		return new Point(null, 0, 0);
	}

	public MapArea NewMapArea(int id, int[] anchor) {
		GameObject newMapArea = Instantiate(mapAreaPrefab, transform);
		MapArea newMapAreaScript = newMapArea.GetComponent<MapArea>();
		// The anchor is copied so the section does not share the caller's array.
		newMapAreaScript.Init(id, new int[3] {anchor[0], anchor[1], anchor[2]});
		areas.Add(newMapAreaScript);

		DestroyArea();
		
		return newMapAreaScript;
	}

	public void DestroyArea() {
		List<MapArea> deleteList = new List<MapArea>();
		
		foreach (MapArea area in areas) {
			// A section is culled once its y plus its width falls more than 10 units below the
			// camera.
			float distance = area.transform.position.y + area.areaWidth - Camera.main.transform.position.y;
			if (distance < -10) {
				deleteList.Add(area);
				Destroy(area.gameObject);
			}
		}
		
		// Removal happens after the loop because changing a List during foreach throws.
		foreach (MapArea area in deleteList) {
			areas.Remove(area);
		}
	}

	public Dango NewDango(MapArea area, int type, int i, int j, int k, Dango parent) {
		// Prefab index is type minus 1, so type must run from 1 to dangoPrefab.Length.
		GameObject newDango = Instantiate(dangoPrefab[type - 1], area.gameObject.transform);

		if (area.direction == 3) {
			newDango.transform.localScale = new Vector3(-1, 1, 1);
		}

		Dango newDangoScript = newDango.GetComponent<Dango>();

		newDangoScript.Init(area, type, i, j, k, parent);
		
		newDango.transform.localPosition = IJK2XYZ(new Vector3(i, j, k));


		return newDangoScript;
	}

	public void Restart () {
		SceneManager.LoadScene("main");
	}

	public void Pause () {
		if (SaveData.seOn) { 
			GameData.buttonAudio.Play();
		}

		// When the game is running, this pauses it and shows the description panel. When paused,
		// it resumes, hides the panel and calls SwitchDirection. Nothing toggles while the die
		// panel is up.
		if (diePanel.activeSelf == false) {
			GameData.isPause = 1 - GameData.isPause;
			descPanel.SetActive(!descPanel.activeSelf);
		}

		if (descPanel.activeSelf == false) {
			dangoStack.SwitchDirection();
		}
	}

	public void Die() {
		GameData.isPause = 1;
		descPanel.SetActive(false);
		if (GameData.score > SaveData.highScore) {
			SaveData.highScore = GameData.score;
		}
		diePanel.SetActive(true);
		// The black or red price mirrors Revive's rule that more than 200 coins are needed, so
		// exactly 200 is not enough.
		if (SaveData.coin > 200) {
			diePriceText.color = new Color(0f, 0f, 0f, 1f);
		} else {
			diePriceText.color = new Color(1f, 0f, 0f, 1f);
		}
		if (SaveData.seOn == true) GameData.dieAudio.Play();
	}

	public void Revive() {
		
		if (SaveData.seOn) {
			GameData.buttonAudio.Play();
		}

		Debug.Log("revive");
		if (SaveData.coin > 200) {
			SaveData.coin -= 200;
			GameData.isPause = 0;
			diePanel.SetActive(false);
			MapArea newarea = dangoStack.reviveArea;

			Destroy(dangoStack.gameObject);
			GameObject dangostack = Instantiate(dangoStackPrefab, transform);
			dangoStack = dangostack.GetComponent<DangoStack>();
			// The new stack starts as a single dango one level above the revive section's start
			// point.
			Dango curDango = NewDango(newarea, 1, newarea.startPoint[0], newarea.startPoint[1], newarea.startPoint[2] + 1, null);

			dangoStack.Init(newarea, newarea.startPoint[0], newarea.startPoint[1], newarea.startPoint[2] + 1, curDango);
			dangoStack.direction = newarea.direction;

			Camera.main.gameObject.GetComponent<CameraController>().dangoStack = dangoStack;

			// disable pause, show countdown
			GameData.isPause = 1;
			pauseButton.SetActive(false);
			countDownText.SetActive(true);
			DieCount.f = 240;
		}
	}

	public void ShowResult() {

		if (SaveData.seOn) {
			GameData.buttonAudio.Play();
		}
		diePanel.SetActive(false);
		
		if (GameData.score > SaveData.highScore) {
			SaveData.highScore = GameData.score;
		}

		GameObject.Find("Canvas").GetComponent<ResultPanel>().ShowResult(GameData.thisExp);
	}

	public void Coloring(Point p) {
		int height = p.inArea.GetHeightLocal(p.i, p.j);
		GameObject color = Instantiate(coloring, p.inArea.transform);
		Debug.Log(p.i.ToString() + "," + p.j.ToString() + "," + height.ToString());
		color.transform.localPosition = IJK2XYZ(new Vector3(p.i, p.j, height));
	}
}

/// <summary>
/// Stores a cell as section-local indices together with its section; a null inArea marks a cell
/// outside every section.
/// </summary>
public struct Point
{
	public MapArea inArea;
	public int i, j;
	
	public Point(MapArea inArea, int i, int j) {
		this.inArea = inArea;
		this.i = i;
		this.j = j;
	}
}
