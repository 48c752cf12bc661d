/*
 * Shows end-of-run results: it pays out coins, converts the run's value into experience and
 * animates the level bar. ShowResult sets gainExp, and Update then drains it one point per frame,
 * levelling up when a threshold is reached. ShowResult reads the current advantage before calling
 * RandomAdvantage, so the bonuses use the run's own advantage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultPanel : MonoBehaviour {

	public GameObject resPanel;
	public Text resScore;
	public Text resCoin;
	public Text levelText;
	public RectTransform expBarRT;
	public GameObject upgradePanel;
	public Image advantageGet;
	public Text advantageText;
	public GameObject backButton;

	public Button AdButton;

	public static ResultPanel instance;
	private int gainExp = -1;

	public AudioSource levelUpAudio;

	public void ShowResult(int exp) {
		int advantage = GameData.advantageData.GetInt(SaveData.randAdvantage, "type");
		int para = GameData.advantageData.GetInt(SaveData.randAdvantage, "para");

		// Advantage type 3 raises the run's coins by para percent before they are shown and paid.
		if (advantage == 3) {
			GameData.thisCoin = (int) (GameData.thisCoin * (1f + para / 100f));
		}

		resPanel.SetActive(true);
		resScore.text = GameData.score.ToString();
		resCoin.text = GameData.thisCoin.ToString();
		SaveData.coin += GameData.thisCoin;
		levelText.text = "Lv." + SaveData.level.ToString();
		// Advantage type 1 raises the gain; for example, exp 5 with para 20 gives 50 × 1.2 = 60.
		gainExp = exp * 10;

		if (advantage == 1) {
			gainExp = (int) (gainExp * (1f + para / 100f));
		}

		SetBar();

		if (Ads.instance.IsReady) {
			AdButton.gameObject.SetActive(true);
		} else {
			AdButton.gameObject.SetActive(false);
		}

		GameData.instance.RandomAdvantage();
	}

	void SetBar() {
		float ratio = (float) SaveData.exp / GameData.upgradeData.GetInt(SaveData.level, "exp");
		// At ratio 0 the bar sits 466 units left of its anchor, and at ratio 1 it sits at 0.
		expBarRT.anchoredPosition = new Vector2(ratio * 466 - 466, 0);
	}

	void Start() {
		instance = this;
	}

	// Update is called once per frame
	void Update () {
		// Adds one point per frame until gainExp runs out or exp reaches the level-10 requirement.
		// Each threshold crossed subtracts the requirement and raises the level, up to 10.
		if (gainExp > 0 && SaveData.exp < GameData.upgradeData.GetInt(10, "exp")) {
			SaveData.exp++;
			gainExp--;

			if (SaveData.level < 10 && SaveData.exp >= GameData.upgradeData.GetInt(SaveData.level, "exp")) {
				SaveData.exp -= GameData.upgradeData.GetInt(SaveData.level, "exp");
				SaveData.level += 1;
				levelText.text = "Lv." + SaveData.level.ToString();
				ShowUpgrade();
				levelUpAudio.Play();
			}

			SetBar();

		} else if (gainExp >= 0) {
			backButton.SetActive(true);
			gainExp = -1;
		}
		
		// Holding O resets level to 1 and exp to 0.
		if (Input.GetKey(KeyCode.O)) {
			SaveData.exp = 0;
			SaveData.level = 1;
		}
	}

	void ShowUpgrade() {
		// A new advantage is shown only when the new level's advantage list is longer than the
		// previous level's.
		int[] list = GameData.upgradeData.GetIntList(SaveData.level - 1, "advantage");
		int[] list2 = GameData.upgradeData.GetIntList(SaveData.level, "advantage");
		if (list2.Length > list.Length) {
			upgradePanel.SetActive(true);
			advantageGet.sprite = GameData.instance.advantageSprite[list2.Length - 1];
			advantageText.text = GameData.advantageData.GetString(list2.Length - 1, "desc");
		}
	}

	public void Back() {
		if (SaveData.seOn) {
			GameData.buttonAudio.Play();
		}
		SceneManager.LoadScene("title");
	}
}
