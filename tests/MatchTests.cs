/*
 * Plays single matches of the example and checks scoring, serving, ball flight and rewards. Open
 * boots a fresh game on an unused prefs path with a fixed random seed, runs the given menu lines,
 * loads scene 2 and returns its controller. Until steps the engine at 60 frames a second until a
 * condition holds or time runs out. The tests then either drive play through host commands or set
 * the controller's fields and call its methods and coroutines directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

[Collection("engine")]
public class MatchTests
{
    /// Boots the example, picks the mode in the menu and opens the match scene.
    internal static SceneControllerOffline Open(params string[] menuLines)
    {
        string prefs = Path.GetTempFileName();
        // GetTempFileName creates an empty file, and deleting it leaves a unique path with no file
        // behind it, so the boot finds no saved prefs.
        File.Delete(prefs);
        Host.Paced = false;
        Debug.Echo = false;
        Debug.ClearLines();
        // The seed is set before the boot, so Random draws made during the test repeat from run to
        // run.
        Random.InitState(7);
        Host.Boot(prefs);
        Engine.Run(3);
        foreach (string line in menuLines) Host.Execute(line);
        Host.Execute("tap LoadScene 2");
        Engine.Run(3);
        return SceneControllerOffline.instance;
    }

    internal static void Until(System.Func<bool> done, float seconds)
    {
        // This runs at most seconds × 60 frames of 1/60 second each, e.g. 600 for 10 seconds. done
        // is checked before each frame, so nothing runs if it already holds.
        for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Frame(1 / 60f);
    }

    [Fact]
    public void ANormalMatchIsPlayedScoredAndRewarded()
    {
        var sc = Open("tap EnterANormalMatch", "tap LevelPress 0");
        Assert.Equal(2, Engine.ActiveScene);
        Assert.Contains("[sound] start", Debug.Lines);
        Host.Execute("touch 960 150");
        Host.Execute("wait 0.3");
        Host.Execute("swipe 960 150 960 450 0.2");
        // The swipe after the held touch serves the ball, which counts as the first serve.
        Assert.Equal(1, sc.nrServe);
        Until(() => sc.p1Score + sc.cpuScore == 1, 10);
        Assert.Contains("[sound] floorCollide", Debug.Lines);
        // The two score labels must add up to the points actually scored.
        Assert.Equal(sc.p1Score + sc.cpuScore, int.Parse(sc.p1Scoretxt.text) + int.Parse(sc.cpuScoreTxt.text));

        // The last point: the CPU's shot bounced on the player's side and reached the floor.
        Until(() => sc.didPrepareNewPoint && !sc.collided, 5);
        sc.p1Score = 10;
        sc.cpuScore = 3;
        sc.secondStage = false;
        sc.firstStage = false;
        sc.cpuTurn = true;
        sc.bounced = true;
        sc.ball.transform.position = new Vector3(0, 0.1f, 2);
        Until(() => sc.votePanel.activeSelf, 15);
        Assert.Equal("11", sc.p1Scoretxt.text);
        Assert.Equal("You Win", sc.infoTxt.text);
        // On this first run "1stacarde" is unset and the level-0 win brings +200 score, while
        // RewardsGrowWithLevelAndRacket, with it set to 1, expects +25 at level 0.
        Assert.Equal("Score: +200", sc.scoreUpTxt.text);
        Assert.Equal("Coins: +50", sc.coinsUpTxt.text);
        Assert.Equal(100, GameManager.instance.coins);
        Assert.Equal(2, GameManager.instance.profileLevel);
        Assert.Equal(100, GameManager.instance.score);

        Host.Execute("tap QuitWhenVote");
        Engine.Run(1);
        Assert.Equal(1, Engine.ActiveScene);
        Assert.Equal("100", mainmenucontroller.instance.coinsTxt.text);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void PauseLeaveAndRestart()
    {
        var sc = Open("tap EnterANormalMatch", "tap LevelPress 4");
        Assert.Equal(5f, sc.cpuSpeed);
        Host.Execute("tap PauseGame");
        Assert.True(sc.pausePanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Host.Execute("tap Restart 2");
        Engine.Run(1.5f);
        // Restart reloads scene 2, which gives a new controller instance.
        Assert.NotSame(sc, SceneControllerOffline.instance);
        Assert.Equal(2, Engine.ActiveScene);
        Host.Execute("tap GoesToMenu 0");
        Engine.Run(0.5f);
        Assert.Equal(1, Engine.ActiveScene);
    }

    [Fact]
    public void WinningNeedsElevenAndTwoClear()
    {
        var sc = Open("tap EnterANormalMatch");
        (int, int, bool, bool)[] cases = { (11, 9, true, true), (11, 10, false, true), (12, 10, true, true), (13, 11, true, true), (9, 11, true, false), (10, 11, false, false), (10, 12, true, false) };
        foreach (var (p1, cpu, over, p1Wins) in cases)
        {
            sc.p1Score = p1;
            sc.cpuScore = cpu;
            Assert.Equal(over, sc.AnyoneWin());
            if (over) Assert.Equal(p1Wins, sc.P1Win());
        }
    }

    [Fact]
    public void TheBallLandsOnTheTargetInTheGivenTime()
    {
        var sc = Open("tap EnterANormalMatch");
        foreach (var (from, target, time) in new[] { (new Vector3(0, 0.92f, -1.37f), new Vector3(0.5f, 0.8f, 1.1f), 0.9f), (new Vector3(0.3f, 3f, 0), new Vector3(-0.4f, 0.8f, -1f), 0.3f) })
        {
            sc.ball.transform.position = from;
            Vector3 v = sc.BallisticVelocityBasedOnTime(target, time);
            // This is the position after time t under constant acceleration, with sc.g taken as
            // the downward pull; the velocity passes if the ball lands within 1e-4 of the target.
            Vector3 landing = from + v * time + 0.5f * time * time * new Vector3(0, -sc.g, 0);
            Assert.True(Vector3.Distance(new Vector3(target.x, 0.8f, target.z), landing) < 1e-4f, landing.ToString());
        }
    }

    [Fact]
    public void ServeChangesAfterTwoPoints()
    {
        var sc = Open("tap EnterANormalMatch");
        Until(() => sc.didPrepareNewPoint, 5);
        sc.nrServe = 2;
        sc.cpuTurn = true;
        sc.bounced = true;
        sc.StartCoroutine(sc.PointDoneCo());
        Engine.Run(2.5f);
        Assert.Equal("Change Serve", sc.infoTxt.text);
        Assert.False(sc.p1Serve);
        Assert.Equal(0, sc.nrServe);
        // Placeholder sprites are named after their load path, so this checks which image path the
        // controller loaded.
        Assert.Equal("change serve", sc.infoImg.sprite.name);
    }

    [Fact]
    public void RewardsGrowWithLevelAndRacket()
    {
        var sc = Open("tap EnterANormalMatch");
        PlayerPrefs.SetInt("1stacarde", 1);
        var gm = GameManager.instance;
        sc.p1Score = 11;
        sc.cpuScore = 0;
        foreach (var (level, racket, text, coins) in new[] { (0, 0, "Score: +25", 50), (4, 0, "Score: +250", 100), (3, 2, "Score: +150", 12500) })
        {
            gm.level = level;
            PlayerPrefs.SetInt("racket", racket);
            // Coins start at 0 for each case, so the asserted coins are exactly this win's award;
            // the losing 3–11 below awards none.
            gm.coins = 0;
            sc.UpdateBonus();
            Assert.Equal(text, sc.scoreUpTxt.text);
            Assert.Equal(coins, gm.coins);
        }
        sc.cpuScore = 11;
        sc.p1Score = 3;
        gm.coins = 0;
        sc.UpdateBonus();
        Assert.Equal(0, gm.coins);
    }

    [Fact]
    public void TheScoreBarLevelsUpOncePerCap()
    {
        var sc = Open("tap EnterANormalMatch", "tap LevelPress 1");
        PlayerPrefs.SetInt("1stacarde", 1);
        var gm = GameManager.instance;
        gm.score = 90;
        // UpScoreCo is not public, so it is started through reflection; three seconds let it
        // finish.
        sc.StartCoroutine((System.Collections.IEnumerator)typeof(SceneControllerOffline).GetMethod("UpScoreCo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sc, null));
        Engine.Run(3);
        Assert.Equal(2, gm.profileLevel);
        Assert.Equal(40, gm.score);
        Assert.Equal(2, PlayerPrefs.GetInt("profileLevel"));

        gm.score = 0;
        PlayerPrefs.SetInt("1stacarde", 0);
        sc.StartCoroutine((System.Collections.IEnumerator)typeof(SceneControllerOffline).GetMethod("UpScoreCo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sc, null));
        Engine.Run(3);
        Assert.Equal(3, gm.profileLevel);
        Assert.Equal(50, gm.score);
    }
}
