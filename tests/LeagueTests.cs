/*
 * Plays the league and the tournament by host taps on the menu and checks the standings, wins,
 * ranks and prefs they leave. It then calls the league and bracket methods directly with set
 * scores to pin down their rules. Each test boots the shared static engine afresh on its own prefs
 * path, which Dispose deletes. Match plays one scene-2 match, winning it by forcing the deciding
 * point or losing it by leaving through the pause menu.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Xunit;

/// League and tournament: each played from the example's menu, then the rules they rest on.
[Collection("engine")]
public class LeagueTests : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    public LeagueTests()
    {
        Host.Paced = false;
        Debug.Echo = false;
        // This also zeroes ErrorCount, so the closing ErrorCount asserts count only this test's
        // errors in the shared static engine.
        Debug.ClearLines();
        Host.Boot(prefs);
        Engine.Run(3);
        PlayerPrefs.SetInt("voted", 1);
    }

    public void Dispose() => File.Delete(prefs);

    static void Tap(string line) => Host.Execute("tap " + line);
    /// <summary>
    /// Slot 1 is the player, shown as You; league points and wins are kept in PlayerPrefs under
    /// p&lt;slot&gt;Score and p&lt;slot&gt;Win.
    /// </summary>
    static int Score(int slot) => PlayerPrefs.GetInt("p" + slot + "Score");
    static int Win(int slot) => PlayerPrefs.GetInt("p" + slot + "Win");
    static string Cell(GameObject row, int i) => row.transform.GetChild(i).GetComponent<Text>().text;

    /// A match in scene 2: won by the last point on the floor trigger, or lost by leaving it.
    static void Match(bool win)
    {
        Tap("LoadScene 2");
        Engine.Run(2);
        var sc = SceneControllerOffline.instance;
        if (win)
        {
            // With cpuTurn and bounced set, PointDoneCo gives this point to the player, so 10–5
            // becomes an 11–5 win; twelve seconds let the match end and its scene give way.
            sc.p1Score = 10; sc.cpuScore = 5; sc.cpuTurn = true; sc.bounced = true;
            sc.StartCoroutine(sc.PointDoneCo());
            Engine.Run(12);
        }
        else
        {
            // Leaving through the pause menu still counts as a played and lost match: the league
            // test expects all 28 wins to be handed out.
            Tap("PauseGame");
            Tap("GoesToMenu 1");
            Engine.Run(1);
        }
    }

    [Fact]
    public void LeagueOfSevenRounds()
    {
        Tap("MyCountryPress 3");
        Tap("EnterLeaguePress");
        Tap("SetupLeague");
        Tap("SortLeague");
        Assert.Equal((15, 3), (GameManager.instance.p2Country, GameManager.instance.level));
        for (int round = 1; round <= 7; round++)
        {
            Tap("EnterALeagueMatch");
            Match(round == 1);
            Assert.Equal(1, Engine.ActiveScene);
        }
        var menu = mainmenucontroller.instance;
        int[] scores = menu.listPlayerLeague.Select(r => int.Parse(Cell(r, 5))).ToArray();
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        // Eight slots play four matches in each of seven rounds, 28 in all, so there are 28 wins.
        // The player's single win is round 1, the only round Match wins, and leagueRound ends at
        // 8, one past the last round.
        Assert.Equal((8, 1, 28), (GameManager.instance.leagueRound, Win(1), Enumerable.Range(1, 8).Sum(Win)));
        Assert.Equal("League complete", menu.matchesRemainingTxt.text);
        int place = Array.FindIndex(menu.listPlayerLeague, r => Cell(r, 1) == "You") + 1;
        Assert.Equal("Rank: " + place + " place", menu.rankLeagueTxt.text);
        Tap("ReLeaguePress");
        Engine.Run(1);
        Assert.Equal((0, 0), (GameManager.instance.leagueRound, PlayerPrefs.GetInt("leagueRound")));
        Assert.False(mainmenucontroller.instance.rankLeagueTxt.gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TournamentOfThreeRounds()
    {
        Tap("MyCountryPress 3");
        Tap("TournamentPress 2");
        Tap("LoadScene 3");
        Engine.Run(1);
        var tc = tournamentcontroller.instance;
        Assert.Equal(3, tc.cs[0]);
        Assert.Equal(8, tc.cs.Distinct().Count());
        Assert.Equal((tc.cs[1], 2), (GameManager.instance.p2Country, GameManager.instance.level));
        Match(true);
        tc = tournamentcontroller.instance;
        Assert.Equal((3, 0), (Engine.ActiveScene, tc.r2[0]));
        Assert.Equal((tc.cs[tc.r2[1]], 2), (GameManager.instance.p2Country, GameManager.instance.level));
        Assert.Equal((true, false), (tc.rounds[1].activeSelf, tc.rounds[2].activeSelf));
        Match(false);
        tc = tournamentcontroller.instance;
        Assert.Equal((0, tc.cs[tc.r3[3]]), (tc.r3[2], GameManager.instance.p2Country));
        Match(true);
        tc = tournamentcontroller.instance;
        Assert.Equal((3, 3, "Rank: 3 place"), (Engine.ActiveScene, tc.rankFinal, tc.rankTxt.text));
        Assert.False(tc.nextMatch.activeSelf);
        Tap("Menu");
        Engine.Run(1);
        Assert.Equal(1, Engine.ActiveScene);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void SortLeagueOrdersByScoreAndMarksPlacesGainedAndLost()
    {
        Tap("SetupLeague");
        GameManager.instance.leagueRound = 2;
        int[] scores = { 0, 5, 30, 11, 12, 2, 8, 20 };
        for (int slot = 1; slot <= 8; slot++)
        {
            PlayerPrefs.SetInt("p" + slot + "Score", scores[slot - 1]);
            // A key made of the round digit plus the slot holds that slot's place in the round.
            // Here the round-1 places equal the slot numbers, and after sorting round 2, key 21
            // holds 8, the player's new last place.
            PlayerPrefs.SetInt("1" + slot, slot);
        }
        mainmenucontroller.instance.SortLeague();
        GameObject[] rows = mainmenucontroller.instance.listPlayerLeague;
        Assert.Equal(new[] { "Lars Lindegren", "Hu Chen", "Jason Benson", "Kim Yu-Na", "Svetlana LindegrenLeonova", "Ryo Yamada", "Sandra Bauer", "You" },
            rows.Select(r => Cell(r, 1)));
        string Marker(GameObject row)
        {
            Transform moves = row.transform.GetChild(6);
            Transform shown = moves.Cast<Transform>().FirstOrDefault(m => m.gameObject.activeSelf);
            return shown == null ? "" : shown.name + shown.GetChild(0).GetComponent<Text>().text;
        }
        // Each marker is the old place minus the new one. Slot 3 (30 points) moves from 3 to 1,
        // giving Up2; slot 4 stays 4th and shows nothing; slot 1 (0 points) drops from 1 to 8,
        // giving Down-7.
        Assert.Equal(new[] { "Up2", "Up6", "Up2", "", "Up2", "Down-4", "Down-1", "Down-7" }, rows.Select(Marker));
        Assert.Equal(Color.green, rows[1].transform.GetChild(6).GetChild(0).GetChild(0).GetComponent<Text>().color);
        Assert.Equal(8, PlayerPrefs.GetInt("21"));
    }

    [Fact]
    public void UpScoreLeagueMatchRecordsThePlayersMatchAndSimulatesTheOthers()
    {
        Tap("SetupLeague");
        var sc = new GameObject("Match").AddComponent<SceneControllerOffline>();
        sc.p1Score = 7; sc.cpuScore = 11;
        // The first slot takes p1Score and the second takes cpuScore. The 7–11 match adds 7 points
        // to slot 1 and 11 points plus a win to slot 5; then 11–9 brings slot 1 to 18 points and
        // one win.
        sc.UpScoreLeagueMatch(1, 5);
        sc.p1Score = 11; sc.cpuScore = 9;
        sc.UpScoreLeagueMatch(1, 2);
        Assert.Equal((18, 1, 11, 1, 9, 0), (Score(1), Win(1), Score(5), Win(5), Score(2), Win(2)));

        PlayerPrefs.SetInt("p3Win", 2);
        // Neither slot is the player. The test lets either slot win, with 11 points for the winner
        // and 0 to 8 for the loser (7 - winner picks the other slot), so the 11–9 still on the
        // controller is not what gets recorded.
        sc.UpScoreLeagueMatch(3, 4);
        int winner = Win(4) == 1 ? 4 : 3;
        Assert.Equal(3, Win(3) + Win(4));
        Assert.Equal(11, Score(winner));
        Assert.InRange(Score(7 - winner), 0, 8);
    }

    [Fact]
    public void UpdateTournamentFillsTheRoundsAndTheFinalRank()
    {
        var tc = new GameObject("Bracket").AddComponent<tournamentcontroller>();
        var sc = new GameObject("Match").AddComponent<SceneControllerOffline>();
        GameManager.instance.p1Country = 3;
        tc.cs = new[] { 3, 10, 11, 12, 13, 14, 15, 16 };
        void Result(bool win)
        {
            (sc.p1Score, sc.cpuScore) = win ? (11, 4) : (4, 11);
            sc.UpdateTournament();
        }

        // Won, won, lost the final: second.
        GameManager.instance.tournamentRound = 1;
        Result(true);
        Assert.Equal(0, tc.r2[0]);
        for (int i = 1; i <= 3; i++) Assert.Contains(tc.r2[i], new[] { 2 * i, 2 * i + 1 });
        Result(true);
        Assert.Equal((0, tc.r2[1]), (tc.r3[0], tc.r3[2]));
        // After a won semi-final, r3[0..1] is the final, with the player at 0, and r3[2..3] is the
        // third-place match, which takes the beaten r2[1]. The other semi's pair fills the
        // remaining two seats.
        Assert.Equal(new[] { tc.r2[2], tc.r2[3] }.OrderBy(x => x), new[] { tc.r3[1], tc.r3[3] }.OrderBy(x => x));
        Result(false);
        // Losing the final gives rank 2 and leaves tournamentRound at 4, one past the three
        // rounds.
        Assert.Equal((2, 4), (tc.rankFinal, GameManager.instance.tournamentRound));

        // Lost, lost, won the third-place match: third.
        GameManager.instance.tournamentRound = 1;
        Result(false);
        Assert.Equal(1, tc.r2[0]);
        Result(false);
        Assert.Equal((tc.r2[1], 1), (tc.r3[0], tc.r3[2]));
        Result(true);
        Assert.Equal(3, tc.rankFinal);
    }
}
