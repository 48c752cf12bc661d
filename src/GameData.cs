/*
 * Keeps one component that survives scene loads, loads the CSV data tables into static fields once
 * and binds static sound sources. It also holds static run state such as the score, coins and the
 * pause flag. Awake finds five AudioSources by child name under sfx and deactivates the music or
 * effects object when SaveData turns it off. RandomAdvantage draws the player's advantage for the
 * current level from upgradeData.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData : MonoBehaviour
{
    public static GameData instance;
    public static int thisCoin;
    public static int thisExp;
    public GameObject sfx, bgm;
    public static AudioSource buttonAudio, jumpAudio, coinAudio, levelupAudio, dieAudio;

    public static SpriteData spriteData;
    public static DataTableWithSprite dangoData;
    public static DataTableWithSprite blockData;
    public static DataTableWithSprite objectData;
    public static DataTableWithSprite itemData;
    public static DataTable areaData;
    public static DataTable upgradeData;
    public static DataTable advantageData;

    public Sprite[] advantageSprite;

    void Awake()
    {
        Debug.Log(SaveData.bgmOn);
        Debug.Log(SaveData.seOn);
        
        // The first instance persists and loads the tables once. A later copy removes this
        // component and its own sound objects, so the kept ones stay bound and play alone.
        if(instance==null)
        {
            instance=this;
            DontDestroyOnLoad(this);
            LoadData();
        }
        else if(this!=instance)
        {
            Destroy(bgm);
            Destroy(sfx);
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(bgm);
        DontDestroyOnLoad(sfx);

        buttonAudio=sfx.transform.Find("AudioButton").GetComponent<AudioSource>();
        jumpAudio=sfx.transform.Find("jump").GetComponent<AudioSource>();
        coinAudio=sfx.transform.Find("coin").GetComponent<AudioSource>();
        levelupAudio=sfx.transform.Find("levelup").GetComponent<AudioSource>();
        dieAudio=sfx.transform.Find("die").GetComponent<AudioSource>();

        // A deactivated object still backs its static sources, so callers check SaveData.seOn
        // before Play, as DangoStack does.
        if(!SaveData.bgmOn) bgm.SetActive(false);
        if(!SaveData.seOn) sfx.SetActive(false);
    }

    /// <summary>
    /// isPause starts at -1; the CameraController and DangoStack updates move things only at 0, and
    /// a stun sets it to 1.
    /// </summary>
    public static int score=0, isPause=-1;
    public static List<int> initStack=new List<int>();
    
    public static float vanProb=0.2f,marshProb=0.2f;  
    
    void LoadData()
    {
        spriteData=new SpriteData(TableHandler.LoadCSV("data/sprite_data")); 
        dangoData=new DataTableWithSprite(TableHandler.LoadCSV("data/dango_data")); 
        blockData=new DataTableWithSprite(TableHandler.LoadCSV("data/block_data")); 
        objectData=new DataTableWithSprite(TableHandler.LoadCSV("data/object_data")); 
        itemData=new DataTableWithSprite(TableHandler.LoadCSV("data/item_data")); 
        areaData=new DataTable(TableHandler.LoadCSV("data/area_data")); 
        upgradeData=new DataTable(TableHandler.LoadCSV("data/upgrade_data")); 
        advantageData=new DataTable(TableHandler.LoadCSV("data/advantages")); 
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void RandomAdvantage()
    {
        // Any entry can be drawn because the integer Random.Range excludes its maximum; the list
        // needs at least one entry, since Range(0,0) yields index 0.
        int[] cand=upgradeData.GetIntList(SaveData.level,"advantage");
        SaveData.randAdvantage=cand[Random.Range(0,cand.Length)];
    }
}
