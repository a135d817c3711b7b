/*
 * Boots the hosted game against a temporary prefs file, advances simulated time with Engine.Run,
 * drives it through Host.Execute text commands and checks menu text, PlayerPrefs and the
 * Debug.Lines log. The shared Boot helper turns pacing and echo off and clears the log before each
 * boot, then returns the prefs path so a test can delete it or boot again from it. The "engine"
 * collection keeps these tests from running in parallel with the other test classes that drive the
 * same static engine.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

[Collection("engine")]
public class MenuTests
{
    /// <summary>
    /// A null prefs path gets a fresh temp file. The three seconds of running by default carry the
    /// game past its boot scene.
    /// </summary>
    static string Boot(string prefs = null, float seconds = 3)
    {
        prefs ??= Path.GetTempFileName();
        Host.Paced = false;
        Debug.Echo = false;
        Debug.ClearLines();
        Host.Boot(prefs);
        Engine.Run(seconds);
        return prefs;
    }

    [Fact]
    public void BootOpensTheMenuAndItsButtonsWork()
    {
        // The boot scene waits its two seconds before it opens the menu.
        File.Delete(Boot(null, 1));
        Assert.Equal(0, Engine.ActiveScene);
        Engine.Run(2);
        var menu = mainmenucontroller.instance;
        Assert.Equal(1, Engine.ActiveScene);
        Assert.Equal("0", menu.coinsTxt.text);
        Assert.Equal("High", menu.graTxt.text);
        Assert.Equal("0", menu.w1.text);
        Assert.Contains("[music] menu music", Debug.Lines);

        // The three taps take effect only after a frame runs, which is why 0.1 s of engine time
        // comes before the checks.
        Host.Execute("tap GraphicButtonPress 1");
        Host.Execute("tap Sound");
        Host.Execute("tap Music");
        Engine.Run(0.1f);
        Assert.Equal("Low", menu.graTxt.text);
        Assert.True(menu.sOf.activeSelf && !menu.sO.activeSelf);
        Assert.True(menu.mOf.activeSelf && !menu.mO.activeSelf);
        // Turning music off is stored as 1 under "MUSIC".
        Assert.Equal(1, PlayerPrefs.GetInt("MUSIC"));

        // Each slide gets a full second to finish before positions are read. The country panel
        // ends at x 0 while the main panel moves off to the left, and escape reverses both.
        Host.Execute("tap LeaguePress");
        Engine.Run(1);
        var country = GameObject.Find("ChooseCountry").transform;
        Assert.Equal(0f, country.localPosition.x);
        Assert.True(menu.mainMenuPanel.transform.position.x < 0);
        Host.Execute("key escape");
        Engine.Run(1);
        Assert.Equal(0f, menu.mainMenuPanel.transform.localPosition.x);
        Assert.True(country.position.x > Screen.width);

        // The URL line and the "voted" key are checked with no engine time in between, so both
        // happen within the tap itself.
        Host.Execute("tap Voted");
        Assert.Contains("[open url] market://details?id=com.example.pingpong3d", Debug.Lines);
        Assert.Equal(1, PlayerPrefs.GetInt("voted"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheMenuFadesInWhenAsked()
    {
        // LoadScene 1 with fade set draws one full-screen GUI overlay. Single() also checks that
        // exactly one is drawn.
        File.Delete(Boot());
        GameManager.instance.fade = true;
        Host.Execute("tap LoadScene 1");
        Engine.Run(0.1f);
        float start = GUI.Drawn.Single().alpha;
        Engine.Run(1.5f);
        Assert.True(start > 0.8f);
        Assert.Equal(0f, GUI.Drawn.Single().alpha);
        Assert.False(GameManager.instance.fade);

        // At half speed the screen takes two seconds to go dark, and only then clears again.
        Fading.instance.fadeSpeed = 0.5f;
        // Fade() starts a new dark-then-clear cycle. At 1.9 s the alpha is still above 0.9, and
        // after 1.9 + 2.3 = 4.2 s it is back to 0.
        Fading.instance.Fade();
        Engine.Run(1.9f);
        Assert.True(GUI.Drawn.Single().alpha > 0.9f);
        Engine.Run(2.3f);
        Assert.Equal(0f, GUI.Drawn.Single().alpha);
    }

    [Fact]
    public void ProgressIsKeptFromOneRunToTheNext()
    {
        // The same prefs path is booted twice, so whatever quit stores is what the second boot
        // loads.
        string prefs = Boot();
        Assert.Equal(0, GameManager.instance.coins);
        Assert.Equal(1, GameManager.instance.profileLevel);
        GameManager.instance.coins = 1234567;
        GameManager.instance.profileLevel = 4;
        PlayerPrefs.SetInt("score", 320);
        Host.Execute("quit");

        Boot(prefs);
        // The assertions below read values already loaded into memory, so the file can go first.
        File.Delete(prefs);
        Assert.Equal(1234567, GameManager.instance.coins);
        Assert.Equal(4, GameManager.instance.profileLevel);
        Assert.Equal(320, GameManager.instance.score);
        Assert.Equal("1,234,567", mainmenucontroller.instance.coinsTxt.text);
        // A stored score of 320 shows as "320/250" at profile level 4.
        Assert.Equal("320/250", mainmenucontroller.instance.scoreTxt.text);
    }

    [Fact]
    public void MoneyAndLevelRules()
    {
        File.Delete(Boot());
        var gm = GameManager.instance;
        // format adds comma thousands separators and leaves a minus sign as it is.
        Assert.Equal("999", gm.format(999));
        Assert.Equal("1,000", gm.format(1000));
        Assert.Equal("1,005,042", gm.format(1005042));
        Assert.Equal("-5", gm.format(-5));

        // These pin the table values: amount runs from 100 at 0 to 25,000,000,000 at 11 and gives
        // 25 at 12. Bonus gives 50 at 0, 50,000,000 at 10 and 500,000,000 at -1.
        Assert.Equal(100, gm.amount(0));
        Assert.Equal(25000000000, gm.amount(11));
        Assert.Equal(25, gm.amount(12));
        Assert.Equal(50, gm.Bonus(0));
        Assert.Equal(50000000, gm.Bonus(10));
        Assert.Equal(500000000, gm.Bonus(-1));

        // 300,000,000,000 lies outside int range, so SetLong and GetLong must round-trip all 64
        // bits.
        gm.SetLong("big", 300000000000);
        Assert.Equal(300000000000, gm.GetLong("big"));

        // Star counts by level: 1 gives 0, 2 and 3 give 1, 4 gives 2, 8 gives 3, 13 gives 4, 21
        // gives 5, 31 gives 6, and both 51 and 200 give 8.
        int[] stars = new[] { 1, 2, 3, 4, 8, 13, 21, 31, 51, 200 }.Select(level =>
        {
            gm.profileLevel = level;
            return mainmenucontroller.instance.NumStars();
        }).ToArray();
        Assert.Equal(new[] { 0, 1, 1, 2, 3, 4, 5, 6, 8, 8 }, stars);
    }
}
