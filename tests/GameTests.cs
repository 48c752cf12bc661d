/*
 * Drives the game end to end through the test host. Each test starts a scene, feeds Player
 * commands such as bare frame counts, taps, keys, swipes and button clicks, then checks shared
 * statics, the stack's position and the text that Host.ScreenText returns. The tests share statics
 * in SaveData, GameData and MapSystem, so the assembly attribute turns off parallel runs. Every
 * test calls Reset first, directly or through Begin, Run or Result.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job as the player does it: the player's scenes and commands, the stand-in's frame loop and
/// the screen. Runs start in area 1001 (maps/start), whose cell (i, j) lies at global (i - 1, j):
/// the stack starts on (1, 0) heading along row 1 over a pile (1, 2) and a strawberry block (1, 3);
/// beside it lie a gap (0, 2), a hazard (2, 2) and a wall two high (3, 2).
/// </summary>
public class GameTests
{
    /// <summary>
    /// Puts the shared statics back to one known start: no coins, experience or advantage, level 1,
    /// sound on, the given pieces as the starting stack, and 0.2 for both probabilities. InitState
    /// makes Unity's random sequence repeat, which the seeded tests below count on for their coins
    /// and piles.
    /// </summary>
    static void Reset(int seed = 1, params int[] stack)
    {
        SaveData.coin = SaveData.exp = SaveData.randAdvantage = 0;
        SaveData.level = 1;
        SaveData.seOn = SaveData.bgmOn = true;
        // Cleared before adding, or the previous test's pieces would stay in the starting stack.
        GameData.initStack.Clear();
        GameData.initStack.AddRange(stack);
        GameData.vanProb = GameData.marshProb = 0.2f;
        DieCount.f = 0;
        Random.InitState(seed);
        Scenes.Register();
    }

    /// <summary>
    /// Resets, then has the host start the named scene directly, skipping any scene before it.
    /// </summary>
    static void Begin(string scene, int seed = 1, params int[] stack)
    {
        Reset(seed, stack);
        Host.Start(scene);
    }

    /// <summary>Starts a run from the title; its first frame is the next command's, where MapSystem starts.</summary>
    static void Run(int seed = 1, params int[] stack)
    {
        Begin("title", seed, stack);
        Do("click startButton");
    }

    static string Do(params string[] commands)
    {
        // Each command must return null, so a command the player layer rejects fails the test at
        // once; the screen text is read only after the last command.
        foreach (string command in commands) Assert.Null(Player.Command(command));
        return Host.ScreenText();
    }

    /// <summary>
    /// Looked up through MapSystem.instance each time, so after a restart it follows the new map
    /// system.
    /// </summary>
    static DangoStack Stack => MapSystem.instance.dangoStack;

    /// <summary>
    /// Takes start-area cell coordinates and a level, and shifts i by one to the global row; At(2,
    /// 1, 1) requires exactly IJK2XYZ of (1, 1, 1).
    /// </summary>
    static void At(int i, int j, int k) => Assert.Equal(MapSystem.IJK2XYZ(new Vector3(i - 1, j, k)), Stack.transform.localPosition);

    static Spine.AnimationState State(Dango dango) => dango.transform.Find("DangoSpine").GetComponent<SkeletonAnimation>().AnimationState;

    /// <summary>
    /// Counts the areas reachable forward through nextArea, including the given one; a missing area
    /// counts 0.
    /// </summary>
    static int Chain(MapArea area) => area == null ? 0 : 1 + Chain(area.nextArea);

    [Fact]
    public void SplashGivesWayToTheTitleAfterThreeSeconds()
    {
        Begin("splash");
        // After 180 frames the splash is still up; the change lands on the next frame, which
        // already shows the title's two buttons.
        Do("180");
        Assert.Equal("splash", Host.scene);
        Assert.Equal("[startButton]\n[AdButton]", Do("1"));
    }

    [Fact]
    public void ExampleSessionRunsAcrossAreasAndEndsOnTheDiePanel()
    {
        Begin("splash", 14);
        Do("200", "click startButton", "1");
        Transform camera = Camera.main.transform, bg1 = camera.Find("bg1");
        Vector3 seen = camera.position;
        // The revive area starts as the second of the start's areas, so its prevArea is the first.
        MapArea first = Stack.reviveArea.prevArea;
        Assert.Equal(5, Chain(first));
        MapArea fifth = first.nextArea.nextArea.nextArea.nextArea;
        Assert.Contains("score: 6", Do("119", "tap"));
        // By then the camera has moved right of where it started, and the bg1 layer has shifted
        // left under it.
        Assert.True(camera.position.x > seen.x && bg1.localPosition.x < 0);
        string screen = Do("600");
        Assert.Contains("[reviveButton]", screen);
        Assert.Contains("score: 20", screen);
        // After 600 more frames the first area is gone, the fifth has gained a successor, and at
        // least two areas lie before the revive area.
        Assert.True(first == null && fifth.nextArea != null && Stack.reviveArea.prevArea.prevArea != null);
        Assert.True(camera.position.y > seen.y + 10);
        Material bg = GameObject.Find("bgEffect").GetComponent<SpriteRenderer>().material;
        // The second background texture is still unset at the die panel and appears only after 500
        // more frames.
        Assert.Null(bg.GetTexture("_MainTex2"));
        Do("500");
        Assert.NotNull(bg.GetTexture("_MainTex2"));
    }

    [Fact]
    public void TitleLoadsTablesOnceBindsSoundsAndStartsARun()
    {
        Reset();
        SaveData.seOn = SaveData.bgmOn = false;
        Host.Start("title");
        // With both sound settings off, the sfx and bgm objects start inactive.
        Assert.False(GameData.instance.sfx.activeSelf || GameData.instance.bgm.activeSelf);
        SaveData.seOn = true;
        Host.Start("title");
        GameData data = GameData.instance;
        DataTable areas = GameData.areaData;
        AudioSource jump = data.sfx.transform.Find("jump").GetComponent<AudioSource>();
        Assert.Same(jump, GameData.jumpAudio);
        SaveData.bgmOn = true;
        // Reloads the title through the scene manager rather than Host.Start; the checks after it
        // show that GameData, its tables and the bound jump sound survive from the first load.
        SceneManager.LoadScene("title");
        Do("2");
        Assert.Same(data, GameData.instance);
        Assert.Same(areas, GameData.areaData);
        Assert.Same(jump, GameData.jumpAudio);
        // The second title's music went with its copy of GameData; the kept one is still off.
        Assert.Null(GameObject.Find("bgm"));
        Do("click startButton", "21");
        Assert.Equal("main", Host.scene);
        // Starting a run plays the button and jump sounds, and after 21 frames the main scene
        // counts a score of 1.
        Assert.True(GameData.buttonAudio.isPlaying && GameData.jumpAudio.isPlaying);
        Assert.Equal(1, GameData.score);
    }

    [Fact]
    public void TitleAdPaysAHundredCoinsAndHides()
    {
        Begin("title");
        // Afterwards only the start button is left on screen.
        Assert.Equal("[startButton]", Do("click AdButton"));
        Assert.Equal(100, SaveData.coin);
    }

    [Fact]
    public void TapSpaceSwipeAndKeysSteer()
    {
        Run();
        Do("key D", "20");
        // Key D takes the stack from (1, 0) to (2, 1) on level 1 within 20 frames.
        At(2, 1, 1);
        Do("key Space", "10");
        // Space turns the stack to direction 3 and mirrors it on x.
        Assert.Equal(3, Stack.direction);
        Assert.Equal(-1, Stack.transform.localScale.x);
        Do("tap", "29");
        At(1, 2, 2);
        Do("swipe 0 20", "39");
        // A swipe of 0 20 moves it on to (0, 4) at the same level.
        At(0, 4, 2);
    }

    [Fact]
    public void CoinsAndPilesArePickedUp()
    {
        Run(14);
        Do("21");
        Assert.Equal(2, GameData.thisCoin);
        Do("21");
        Assert.Equal(2, Stack.root.height);
        Assert.Equal(1, SaveData.coin);
        Assert.Equal(1, GameData.thisExp);
    }

    [Fact]
    public void HazardsStrawberriesAndGapsActOnTheBottom()
    {
        // With a stack of two type 1 pieces, the hazard at (2, 2) kills the bottom one and leaves
        // one piece.
        Run(1, 1, 1);
        Do("21");
        Dango bottom = Stack.root;
        Do("key D", "20");
        Assert.Equal(1, Stack.root.height);
        Assert.Equal("die", State(bottom).playing);
        // With an empty starting stack the same hazard ends the run: the revive panel shows after
        // 31 frames, and the stack has not moved from where it landed.
        Run();
        Do("21");
        bottom = Stack.root;
        Do("key D", "20");
        Vector3 landed = Stack.transform.localPosition;
        Assert.Equal("die", State(bottom).playing);
        Assert.Contains("[reviveButton]", Do("31"));
        Assert.Equal(landed, Stack.transform.localPosition);
        // A type 2 bottom survives the hazard, plays Invincible with idle queued, and keeps both
        // pieces.
        Run(1, 1, 2);
        Do("21", "key D", "20");
        Assert.Equal(2, Stack.root.height);
        Assert.Equal(new[] { "Invincible", "idle" }, new[] { State(Stack.root).playing, State(Stack.root).queued });
        Run();
        // Left alone for 63 frames, the stack reaches the strawberry block at (1, 3); the bottom
        // piece switches to the strawberry skeleton asset and a coloring object appears.
        Do("63");
        Assert.Equal("strawberry", Stack.root.transform.Find("DangoSpine").GetComponent<SkeletonAnimation>().skeletonDataAsset.name);
        Assert.NotNull(GameObject.Find("coloring"));
        Run();
        // Falling into the gap at (0, 2) shows the revive panel only on the frame after the 98
        // waited.
        Assert.DoesNotContain("[reviveButton]", Do("21", "key A", "98"));
        Assert.Contains("[reviveButton]", Do("1"));
        // A type 3 bottom crosses the gap instead: the first area's cell (0, 2) then reads block
        // type 3, and one piece is left.
        Run(1, 1, 3);
        Do("21");
        MapArea first = Stack.reviveArea.prevArea;
        Assert.DoesNotContain("[reviveButton]", Do("key A", "150"));
        Assert.Equal(3, first.GetBlockType(0, 2));
        Assert.Equal(1, Stack.root.height);
    }

    [Fact]
    public void WallsStunTheStackOrBreakOffItsLowerPieces()
    {
        Run();
        // A second key D into the two-high wall at (3, 2) stuns a one-piece stack; the revive
        // panel is absent after 28 frames and appears on the next.
        Do("key D", "20", "key D");
        Assert.True(Stack.root.transform.Find("stun").gameObject.activeSelf);
        Assert.DoesNotContain("[reviveButton]", Do("28"));
        Assert.Contains("[reviveButton]", Do("1"));
        // With two pieces, the bottom one is stunned and dropped, and the rest stands at (3, 2) on
        // level 3.
        Run(1, 1, 1);
        Do("key D");
        Dango bottom = Stack.root;
        Do("20", "key D", "20");
        Assert.Equal("stun", State(bottom).playing);
        Assert.Equal(1, Stack.root.height);
        At(3, 2, 3);
    }

    [Fact]
    public void PauseStopsAndResumesTheRunAndRestartStartsAnew()
    {
        Run();
        Do("21", "click pauseButton");
        // Paused for 60 frames, the restart button is on screen and the score stays at 2.
        Assert.Contains("[restartButton]", Do("60"));
        Assert.Equal(2, GameData.score);
        // Unpausing resumes the same heading and reaches (1, 2) on level 2.
        Do("click pauseButton", "20");
        Assert.Equal(2, Stack.direction);
        At(1, 2, 2);
        MapSystem before = MapSystem.instance;
        // Restart builds a new MapSystem and clears the pause flag.
        Do("click pauseButton", "click restartButton", "1");
        Assert.NotSame(before, MapSystem.instance);
        Assert.Equal(0, GameData.isPause);
    }

    [Fact]
    public void ReviveTakesTwoHundredCoinsAndRestartsAfterACountdown()
    {
        Run();
        SaveData.coin = 200;
        // With exactly 200 coins, the price carries the (1,0,0) suffix and the click takes
        // nothing.
        Assert.Contains("diePriceText: 200 (1,0,0)", Do("key D", "20", "key D", "29", "click reviveButton"));
        Assert.Equal(200, SaveData.coin);
        Run();
        SaveData.coin = 201;
        Do("key D");
        MapArea revive = Stack.reviveArea;
        // The appended line break lets the match end at the price even when it is the screen's
        // last line, so any suffix after 200 fails the check.
        Assert.Contains("diePriceText: 200\n", Do("20", "key D", "29") + "\n");
        string screen = Do("click reviveButton");
        // With 201 coins, the 200 price is paid and 1 coin is left; the countdown starts at 3 with
        // the pause button hidden, and the stack is back at the revive area's start point on level
        // 1.
        Assert.Equal(1, SaveData.coin);
        Assert.Contains("countDownText: 3", screen);
        Assert.DoesNotContain("[pauseButton]", screen);
        Assert.Equal(MapSystem.IJK2XYZ2(new Vector3(revive.startPoint[0], revive.startPoint[1], 1), revive), Stack.transform.localPosition);
        // The game stays paused for 238 frames and resumes on the next one, with the pause button
        // back.
        Do("238");
        Assert.Equal(1, GameData.isPause);
        Assert.Contains("[pauseButton]", Do("1"));
        Assert.Equal(0, GameData.isPause);
    }

    /// <summary>Seed 3 puts a coin on (1, 1), and the next area above: left alone, the stack falls off the start area.</summary>
    static string Result(int advantage)
    {
        Run(3);
        Assert.Contains("[resultButton]", Do("230"));
        // Set after the panel opens and before the click; the result screen then shows this
        // advantage's text and sprite.
        SaveData.randAdvantage = advantage;
        return Do("click resultButton");
    }

    [Fact]
    public void ResultPaysTheCoinsFillsTheBarLevelsUpAndGoesBack()
    {
        string screen = Result(2);
        Assert.Contains("resScore: 6\nresCoin: 2\nlevelText: Lv.1", screen);
        Assert.DoesNotContain("[backButton]", screen);
        Assert.Equal(3, SaveData.coin);
        // The click replaces the chosen advantage with 0 or 1.
        Assert.Contains(SaveData.randAdvantage, new[] { 0, 1 });
        RectTransform bar = ResultPanel.instance.expBarRT;
        // The bar's x runs from -466 when empty to 0 when full; one step of ten gives 46.6 - 466 =
        // -419.4, and the next frame gives -372.8.
        Assert.Equal(1 / 10f * 466 - 466, bar.anchoredPosition.x);
        Do("1");
        Assert.Equal(2 / 10f * 466 - 466, bar.anchoredPosition.x);
        // Eight more frames reach level 2 and show advantage 2 with its sprite.
        screen = Do("8");
        Assert.Contains("levelText: Lv.2", screen);
        Assert.Contains("advantageText: 50% more coins on the map", screen);
        Assert.Same(GameData.instance.advantageSprite[2], ResultPanel.instance.advantageGet.sprite);
        Do("key O");
        Assert.Equal(1, SaveData.level);
        Do("click closeButton", "click backButton");
        Assert.Equal("title", Host.scene);
        // At the top level the gain stops at the cap, and the way back still opens.
        Run(3);
        Do("230");
        SaveData.level = 10;
        SaveData.exp = 249;
        Assert.Contains("[backButton]", Do("click resultButton", "1"));
        Assert.Equal(250, SaveData.exp);
    }

    [Fact]
    public void ResultAdPaysTheRunsCoinsAgain()
    {
        Result(0);
        // The ad pays the run's 2 coins again: resCoin shows 4, and the saved total goes from 3 to
        // 5.
        Assert.Contains("resCoin: 4", Do("click AdButton"));
        Assert.Equal(5, SaveData.coin);
    }

    static int Coins(MapArea area)
    {
        int count = 0;
        // Unity's overloaded equality makes destroyed coins compare equal to null, so only coins
        // still present count.
        foreach (GameObject coin in area.coins) if (coin != null) count++;
        return count;
    }

    [Fact]
    public void AdvantagesChangeWhatTheyName()
    {
        // Advantage 3 raises the run's coins from 2 to 3.
        Assert.Contains("resCoin: 3", Result(3));
        Assert.Equal(4, SaveData.coin);
        Result(1);
        // After advantage 1 and 20 frames, the save stands at level 2 with 5 experience.
        Do("20");
        Assert.Equal(new[] { 2, 5 }, new[] { SaveData.level, SaveData.exp });
        var coins = new List<int>();
        var piles = new int[6, 4];
        // Each advantage from 0 to 5 starts the same seed-3 run, counts the first area's coins,
        // and tallies every area's dango pieces by type.
        for (int advantage = 0; advantage <= 5; advantage++)
        {
            Reset(3);
            SaveData.randAdvantage = advantage;
            Host.Start("title");
            Do("click startButton", "1");
            coins.Add(Coins(Stack.reviveArea.prevArea));
            for (MapArea area = Stack.reviveArea.prevArea; area != null; area = area.nextArea)
                foreach (Dango dango in area.dangos) if (dango != null) piles[advantage, dango.type]++;
            // Reset sets both probabilities to 0.2, yet once a run starts only advantage 4 keeps
            // vanProb and only advantage 5 keeps marshProb; every other case reads 0.
            Assert.Equal(advantage == 4 ? 0.2f : 0, GameData.vanProb);
            Assert.Equal(advantage == 5 ? 0.2f : 0, GameData.marshProb);
        }
        Assert.True(coins[2] > coins[0]);
        // The start's five areas take their sweets from the run's own advantage, not the last run's.
        Assert.True(piles[4, 2] > piles[0, 2] && piles[5, 3] > piles[0, 3]);
    }
}
