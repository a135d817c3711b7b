using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

/// Scene 3: the tournament bracket. tournamentcontroller fills the rounds' flags as far as they
/// have been played, the next opponent's flag, and the rank once the third round is over.
public static class BracketScene
{
    public static void Build()
    {
        var press = Add<ButtonPress>("Buttons");
        var tc = Add<tournamentcontroller>("TournamentController");
        GameObject canvas = UI("Canvas", null);
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Transform c = canvas.transform;
        tc.roundTxt = Text("Round", c);
        tc.rounds = new[]
        {
            Round("Round1", c, Enumerable.Range(1, 8).Select(i => "Entry" + i)),
            Round("Round2", c, Enumerable.Range(1, 4).Select(i => "Winner" + i)),
            Round("Round3", c, new[] { "Final1", "Final2", "Third1", "Third2" }),
        };
        tc.nextMatch = UI("NextMatch", c);
        Text("You", tc.nextMatch.transform, "You vs");
        tc.p2Image = Image("Opponent", tc.nextMatch.transform);
        Button("Play", tc.nextMatch.transform, () => press.LoadScene(2));
        tc.rankTxt = Inactive(Text("Rank", c).gameObject).GetComponent<Text>();
        Button("Menu", c, () => press.LoadScene(1));
    }

    /// One round of the bracket: a flag for each entry, in bracket order.
    static GameObject Round(string name, Transform parent, System.Collections.Generic.IEnumerable<string> entries)
    {
        GameObject round = UI(name, parent);
        foreach (string entry in entries) Image(entry, round.transform);
        return round;
    }
}
