/*
 * Builds every scene that Host can load: each builder creates named objects, adds components, sets
 * the fields the scripts read and wires button listeners. Host.Start and SceneManager.LoadScene
 * both reach these builders by the names given to Register. Host holds back Awake while a builder
 * runs and wakes every object once the scene is built, so the order in which fields are set here
 * makes no difference to the scripts.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds what the missing scene files would hold: objects named after the fields that hold them,
/// and every field set as the scripts read it. Prefabs are templates under an inactive holder.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.Register("splash", () => Add<Splash>("Splash"));
        Host.Register("title", Title);
        Host.Register("main", MainScene);
    }

    static void Title()
    {
        GameData gameData = Add<GameData>("GameData");
        gameData.sfx = new GameObject("sfx");
        // The sfx holder is a root object, not a child of GameData; each sound gets a child
        // AudioSource named after it.
        foreach (string sound in new[] { "AudioButton", "jump", "coin", "levelup", "die" })
            Add<AudioSource>(sound, gameData.sfx);
        gameData.bgm = Add<AudioSource>("bgm").gameObject;
        gameData.advantageSprite = new Sprite[6];
        // Six sprites named advantage0 to advantage5 fill indexes 0 to 5.
        for (int i = 0; i < 6; i++) gameData.advantageSprite[i] = new Sprite { name = "advantage" + i };
        Ads ads = Add<Ads>("Ads");
        TitleScreen title = Add<TitleScreen>("Title");
        title.gameObject.AddComponent<Canvas>();
        ButtonTo("startButton", title.gameObject, title.StartGame);
        title.AdButton = ButtonTo("AdButton", title.gameObject, ads.ShowRewardedAd1);
    }

    static void MainScene()
    {
        MapSystem map = Add<MapSystem>("MapSystem");
        // Being inactive, it makes everything under it not live: GameObject.Find skips those
        // objects and Frame neither starts nor updates their scripts, while Instantiate copies
        // each template's own active flag into its clones.
        GameObject prefabs = Make("prefabs", null, false);
        MapArea area = Add<MapArea>("mapArea", prefabs);
        area.blockPrefab = Add<SpriteRenderer>("block", prefabs).gameObject;
        // One object serves as both the map area and its template, and it stays under the inactive
        // holder.
        map.mapArea = map.mapAreaPrefab = area.gameObject;
        var strawberry = new SkeletonDataAsset { name = "strawberry" };
        string[] skeletons = { "plain", "vanilla", "marshmallow" };
        map.dangoPrefab = new GameObject[3];
        // Type 1 goes to index 0 with the plain skeleton; type 3 goes to index 2 with marshmallow.
        for (int type = 1; type <= 3; type++)
        {
            Dango dango = Add<Dango>("dango" + type, prefabs);
            dango.idleAnimationName = "idle";
            dango.stunAnimationName = "stun";
            dango.dieAnimationName = "die";
            dango.strawberry = strawberry;
            // The templates never wake, so this SkeletonAnimation keeps a null AnimationState
            // until a live clone is woken.
            Add<SkeletonAnimation>("DangoSpine", dango.gameObject).skeletonDataAsset = new SkeletonDataAsset { name = skeletons[type - 1] };
            Make("stun", dango.gameObject, false);
            map.dangoPrefab[type - 1] = dango.gameObject;
        }
        map.dangoStackPrefab = Add<DangoStack>("dangoStack", prefabs).gameObject;
        map.coinPrefab = Make("coin", prefabs);
        map.coloring = Make("coloring", prefabs);

        CameraController camera = Add<CameraController>("Main Camera");
        camera.gameObject.AddComponent<Camera>();
        // Where CameraController aims at the start: 5, 2, -100 from the stack's root.
        camera.transform.localPosition = MapSystem.IJK2XYZ(new Vector3(0, 0, 1)) + new Vector3(5, 2, -100);
        camera.bg1 = Make("bg1", camera.gameObject);
        camera.bg2 = Make("bg2", camera.gameObject);
        camera.bg3 = Make("bg3", camera.gameObject);

        BgEffect bgEffect = Add<BgEffect>("bgEffect");
        bgEffect.gameObject.AddComponent<SpriteRenderer>();
        bgEffect.bgs = new Texture[6];
        for (int i = 0; i < 6; i++) bgEffect.bgs[i] = new Texture { name = "bg" + i };

        // The ResultPanel's object is named Canvas and holds the Canvas component, the Ads and
        // every panel, label and button built below.
        ResultPanel result = Add<ResultPanel>("Canvas");
        GameObject canvas = result.gameObject;
        camera.canvas = canvas.AddComponent<Canvas>();
        Ads ads = Add<Ads>("Ads");
        camera.score = Label("score", canvas, "0");

        map.pauseButton = ButtonTo("pauseButton", canvas, map.Pause).gameObject;
        map.descPanel = Make("descPanel", canvas, false);
        ButtonTo("restartButton", map.descPanel, map.Restart);
        map.diePanel = Make("diePanel", canvas, false);
        map.diePriceText = Label("diePriceText", map.diePanel, "200");
        ButtonTo("reviveButton", map.diePanel, map.Revive);
        ButtonTo("resultButton", map.diePanel, map.ShowResult);
        // DieCount's Text goes onto this same inactive object, so countDown and countDownText
        // reach one thing.
        map.countDownText = Make("countDownText", canvas, false);
        DieCount dieCount = Add<DieCount>("dieCount", canvas);
        dieCount.countDown = map.countDownText.AddComponent<Text>();
        dieCount.countDownText = map.countDownText;
        dieCount.pauseButton = map.pauseButton;

        result.resPanel = Make("resPanel", canvas, false);
        result.resScore = Label("resScore", result.resPanel);
        result.resCoin = Label("resCoin", result.resPanel);
        result.levelText = Label("levelText", result.resPanel);
        result.expBarRT = Add<RectTransform>("expBar", result.resPanel);
        result.backButton = ButtonTo("backButton", result.resPanel, result.Back).gameObject;
        // It is built active and then hidden, inside a panel that starts inactive.
        result.backButton.SetActive(false);
        result.AdButton = ButtonTo("AdButton", result.resPanel, ads.ShowRewardedAd2);
        result.upgradePanel = Make("upgradePanel", canvas, false);
        result.advantageGet = Add<Image>("advantageGet", result.upgradePanel);
        result.advantageText = Label("advantageText", result.upgradePanel);
        ButtonTo("closeButton", result.upgradePanel, () => result.upgradePanel.SetActive(false));
        result.levelUpAudio = Add<AudioSource>("levelUpAudio", canvas);
    }

    /// <summary>
    /// With a parent, the parent setter keeps the new object's world position at the origin.
    /// SetActive calls Host.Wake, which does nothing while a builder runs.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        var o = new GameObject(name);
        if (parent != null) o.transform.parent = parent.transform;
        o.SetActive(active);
        return o;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// ScreenText prints a label as "name: text", so a label with empty text still shows its name.
    /// </summary>
    static Text Label(string name, GameObject parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The player's click command finds a button by this name through GameObject.Find, which skips
    /// objects that are not live, so a button under a hidden panel can't be clicked until the panel
    /// shows.
    /// </summary>
    static Button ButtonTo(string name, GameObject parent, UnityAction action)
    {
        Button button = Add<Button>(name, parent);
        button.onClick.AddListener(action);
        return button;
    }
}
