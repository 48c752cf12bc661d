/*
 * Builds one isometric map section from a CSV and places its blocks, coins and dango stacks. The
 * CSV holds four layers stacked vertically, each areaHeight rows tall: block types, block heights,
 * dango types and dango counts. Init must run first, because it fills every grid and sets
 * startPoint, endPoint0 and endPoint1. Extend reads those points to place the next section so that
 * its start meets this section's exit. GetHeight, GetHeightLocal and GetBlockType answer grid
 * queries from the copied layers, and ToMarshmallow rewrites a single cell.
 */
using UnityEngine;

public class MapArea : MonoBehaviour {
	private int id;
	private int[,] areaMap;
	
	public int areaWidth;
	public int areaHeight;


	public int direction;
	
	public int[] startPoint;
	public int[] endPoint0;
	public int[] endPoint1;
	public int[] anchor;
	
	public MapArea prevArea;
	public MapArea nextArea;
	
	public GameObject blockPrefab;
	private int[,] map;
	
	private int[,] maph;
	
	private int[,] mapm;
	private int[,] mapmh;

	private int[,] mapc;
	
	private GameObject[,] blocks;
	
	public GameObject[,] coins;
	public Dango[,] dangos;
	private MapSystem mapSystem;
	
	public void Init(int id, int[] anchor) {
		this.id = id;
		string path = GameData.areaData.GetString(id, "path");

		mapSystem = transform.parent.gameObject.GetComponent<MapSystem>();
		
		areaMap = TableHandler.ToInt(TableHandler.LoadCSV(path));
		direction = GameData.areaData.GetInt(id, "direction");
		
		this.anchor = anchor;
		
		areaWidth = areaMap.GetLength(1);
		// Dividing by 4 gives the height of one layer, since the CSV stacks four equal layers.
		areaHeight = areaMap.GetLength(0) / 4;
		
		// With direction 2 the section is entered from the left column at row "start"; otherwise
		// it is entered from the bottom row at column "start".
		if (direction == 2) {
			startPoint = new int[] {GameData.areaData.GetInt(id, "start"), 0, 0 };
		} else {
			startPoint = new int[] {areaHeight - 1, GameData.areaData.GetInt(id, "start"), 0 };
		}
		
		// Shifts the section so that its startPoint cell lands on the anchor cell in shared grid
		// coordinates.
		transform.localPosition = MapSystem.IJK2XYZ(new Vector3(anchor[0] - startPoint[0], anchor[1] - startPoint[1], anchor[2] - startPoint[2]));
		
		blocks = new GameObject[areaHeight, areaWidth];
		
		map = new int[areaHeight, areaWidth];
		maph = new int[areaHeight, areaWidth];
		
		mapm = new int[areaHeight, areaWidth];
		mapmh = new int[areaHeight, areaWidth];
		
		mapc = new int[areaHeight, areaWidth];
		
		coins = new GameObject[areaHeight, areaWidth];
		dangos = new Dango[areaHeight, areaWidth];
		
		for (int i = 0; i < areaHeight; i++) {
			for (int j = 0; j < areaWidth; j++) {
				map[i, j] = areaMap[i, j];
				maph[i, j] = areaMap[i + areaHeight, j];
				mapm[i, j] = areaMap[i + areaHeight * 2, j];
				mapmh[i, j] = areaMap[i + areaHeight * 3, j];

				mapc[i, j] = 0;

				if (map[i, j] >= 0) {
					int height = 0;
					// The row below is read from areaMap rather than maph because maph row i+1 has
					// not been copied yet in this loop order; negative heights are clamped to 0.
					int h1 = (i < areaHeight - 1) ? Mathf.Max(0, areaMap[i + 1 + areaHeight, j]) : 0;
					int h2 = (j > 0) ? Mathf.Max(0, maph[i, j - 1]) : 0;
					// The base block sits at the lower of the two neighbour heights, so a visible
					// column can start from there; for example, neighbours 2 and 1 put the base at
					// k=1.
					height = Mathf.Min(h1, h2);

					blocks[i, j] = Object.Instantiate(blockPrefab, gameObject.transform);
					blocks[i, j].transform.localPosition = MapSystem.IJK2XYZ(new Vector3(i, j, height));
					blocks[i, j].GetComponent<SpriteRenderer>().sprite = GameData.blockData.GetSprite(map[i, j])[0];

					if (maph[i, j] > 0) {
						// Stacks one block per level up to the cell height and reparents the
						// previous top under the new one, so blocks[i,j] always ends as the
						// topmost block; height 0 with maph 2 yields blocks at k=0, 1 and 2.
						for (int k = height + 1; k <= maph[i, j]; k++) {
							GameObject block = Object.Instantiate(blockPrefab, gameObject.transform);
							block.GetComponent<SpriteRenderer>().sprite = GameData.blockData.GetSprite(map[i, j])[0];
							block.transform.localPosition = MapSystem.IJK2XYZ(new Vector3(i, j, k));
							blocks[i, j].transform.parent = block.transform;
                        	blocks[i, j] = block;
						}
					}

					if (map[i, j] == 0) {
						// Cells with block 0 get a very low height, so height checks treat them as
						// a drop.
						maph[i, j] = -99999;
					}
                }

                // Coins can appear only on cells whose block type is 1 and that hold no dangos.
                if (GameData.blockData.GetInt(map[i, j], "type") == 1 && mapmh[i, j] == 0) {
                	float probability = Random.Range(0.0f, 1.0f);
					float threshold = 0.3f;

					int advantage = GameData.advantageData.GetInt(SaveData.randAdvantage, "type");
					int para = GameData.advantageData.GetInt(SaveData.randAdvantage, "para");

					if (advantage == 2) {
						// Advantage type 2 scales the 0.3 chance; para 50 raises it to 0.45.
						threshold *= 1 + para / 100.0f;
					}

					Debug.Log(probability.ToString() + "," + threshold.ToString());
					if (probability < threshold) {
						mapc[i, j] = 1;
						coins[i, j] = Instantiate(mapSystem.coinPrefab, transform);
						coins[i, j].transform.localPosition = MapSystem.IJK2XYZ(new Vector3(i, j, maph[i, j] + 1));
					}
                }
                
                if (mapmh[i, j] > 0) {
                	int type = mapm[i, j];
                	// A dango type of 0 means random: below marshProb gives 3, below
                	// marshProb+vanProb gives 2, otherwise 1. With marshProb 0.1 and vanProb 0,
                	// about 10% of these cells become type 3.
                	if (type == 0) {
                		float probability = Random.Range(0.0f, 1.0f);
                		if (probability < GameData.marshProb) {
                			type = 3;
                		} else if (probability < GameData.marshProb + GameData.vanProb) {
                			type = 2; // van
                		} else {
                			type = 1;
                		}
                	}
                	Dango dango = mapSystem.NewDango(this, type, i, j, maph[i, j] + 1, null);
                	
                	if (direction == 3) {
                		dango.transform.localScale = new Vector3(-1, 1, 1);
                	}

                	dangos[i, j] = dango;

                	
					// Each extra dango goes one level higher and is parented to the one beneath
					// it, while dangos[i,j] keeps the bottom one.
					for (int k = 1; k < mapmh[i, j]; k++) {
						Dango dango1 = mapSystem.NewDango(this, type, i, j, maph[i, j] + 1 + k, dango);
						dango1.transform.parent = dango.transform;
						dango = dango1;
					}
                }
			}
		}

		// endPoint0 is the cell just past the right edge at row "end0", and endPoint1 is the cell
		// just above row 0 at column "end1". Each takes the height of the edge cell next to it.
		endPoint0 = new int [] {GameData.areaData.GetInt(id, "end0"), areaWidth, maph[GameData.areaData.GetInt(id, "end0"), areaWidth - 1]};
		endPoint1 = new int [] {-1, GameData.areaData.GetInt(id, "end1"), maph[0, GameData.areaData.GetInt(id, "end1")]};
	}

	public MapArea Extend(int id) {
		MapArea newarea;

		// The new section's anchor is this section's origin (anchor minus startPoint) plus the
		// chosen exit. For example, anchor {0,0,0}, startPoint {5,2,0} and endPoint0 {3,8,1} give
		// {-2,6,1}. Directions 1 and 3 use endPoint1, and all others use endPoint0.
		switch (GameData.areaData.GetInt(id, "direction")) {
			case 1:
				newarea = mapSystem.NewMapArea(id, new int[3] { anchor[0] - startPoint[0] + endPoint1[0], anchor[1] - startPoint[1] + endPoint1[1], anchor[2] - startPoint[2] + endPoint1[2] });
				break;
			case 2:
				newarea = mapSystem.NewMapArea(id, new int[3] { anchor[0] - startPoint[0] + endPoint0[0], anchor[1] - startPoint[1] + endPoint0[1], anchor[2] - startPoint[2] + endPoint0[2] });
				break;
			case 3:
				newarea = mapSystem.NewMapArea(id, new int[3] { anchor[0] - startPoint[0] + endPoint1[0], anchor[1] - startPoint[1] + endPoint1[1], anchor[2] - startPoint[2] + endPoint1[2] });
				break;
			default:
				newarea = mapSystem.NewMapArea(id, new int[3] { anchor[0] - startPoint[0] + endPoint0[0], anchor[1] - startPoint[1] + endPoint0[1], anchor[2] - startPoint[2] + endPoint0[2] });
				break;
		}

		newarea.prevArea = this;
		nextArea = newarea;

		return newarea;
	}

	public MapArea ExtendR() {
		// The integer Random.Range excludes its upper bound, so ids run from 1002 to 1060
		// inclusive.
		int id = Random.Range(1002, 1060 + 1);
		return Extend(id);
	}
	
	/// <summary>
	/// Returns the surface height in shared coordinates, including any dango stack on the cell, or
	/// -99 outside the section.
	/// </summary>
	public int GetHeight(int i, int j) {
		if (i >= 0 && i < areaHeight && j >= 0 && j < areaWidth)
			return this.anchor[2] + maph[i, j] + ((dangos[i, j] == null)? 0 : dangos[i, j].height);
		else
			return -99;
	}

	public int GetHeightLocal(int i, int j) {
		if (i >= 0 && i < areaHeight && j >= 0 && j < areaWidth)
			return maph[i, j] + 1;
		else
			return -99;
	}
	
	/// <summary>
	/// Has no bounds check, so callers must pass in-range indices.
	/// </summary>
	public int GetBlockType(int i, int j) {
		return GameData.blockData.GetInt(map[i, j], "type");
	}

	/// <summary>
	/// Turns the cell into block 301 and moves its top block to level k, which also moves the
	/// blocks parented under it.
	/// </summary>
	public void ToMarshmallow(int i, int j, int k) {
		map[i, j] = 301;
		blocks[i, j].GetComponent<SpriteRenderer>().sprite = GameData.blockData.GetSprite(301)[0];
		maph[i, j] = k;
		blocks[i, j].transform.localPosition = MapSystem.IJK2XYZ(new Vector3(i, j, k));
	}
}
