using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the bracket of eight: cs has the entries' countries (the player's first), r2 the four who
/// reached round two, r3 the final (0, 1) and the third-place match (2, 3), rankFinal the result.
/// The bracket scene shows the rounds played so far and sets up the player's next match.
/// </summary>
public class tournamentcontroller : MonoBehaviour
{
	public static tournamentcontroller instance = null;
	public int[] cs = new int[8];
	public int[] r2 = new int[4];
	public int[] r3 = new int[4];
	public int rankFinal;
	public int countries = 16;

	// Round1 holds 8 flags, Round2 4, Round3 the final's 2 then the third-place match's 2.
	public GameObject[] rounds;
	public Text roundTxt;
	public Text rankTxt;
	public Image p2Image;
	public GameObject nextMatch;

	void Awake()
	{
		// Each load of the bracket scene brings a new copy: it takes over the kept bracket.
		if (instance != null && instance != this)
		{
			cs = instance.cs;
			r2 = instance.r2;
			r3 = instance.r3;
			rankFinal = instance.rankFinal;
			Destroy (instance.gameObject);
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start()
	{
		if (loadingmanager.instance != null) loadingmanager.instance.Deactive ();
		int round = GameManager.instance.tournamentRound;
		if (round == 1) Draw ();
		int[][] entries = { new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }, r2, r3 };
		for (int k = 0; k < 3; k++)
		{
			rounds[k].SetActive (round > k);
			for (int i = 0; i < entries[k].Length; i++)
				rounds[k].transform.GetChild (i).GetComponent<Image>().sprite = Flag (cs[entries[k][i]]);
		}
		if (round > 3)
		{
			roundTxt.text = "Tournament complete";
			nextMatch.SetActive (false);
			rankTxt.gameObject.SetActive (true);
			rankTxt.text = "Rank: " + rankFinal.ToString() + " place";
			return;
		}
		// The player plays entry 1, then the other winner of the first half, then the final or
		// the third-place match.
		int next = round == 1 ? 1 : round == 2 ? r2[1] : cs[r3[0]] == GameManager.instance.p1Country ? r3[1] : r3[3];
		roundTxt.text = "ROUND: " + round.ToString() + "/3";
		GameManager.instance.p2Country = cs[next];
		GameManager.instance.level = GameManager.instance.kindOfTournament;
		p2Image.sprite = Flag (cs[next]);
	}

	/// <summary>
	/// A new draw: the player's country first, then seven other countries, all different.
	/// </summary>
	public void Draw()
	{
		cs[0] = GameManager.instance.p1Country;
		for (int i = 1; i < 8; i++)
		{
			cs[i] = Random.Range (0, countries);
			if (System.Array.IndexOf (cs, cs[i], 0, i) >= 0) i--;
		}
	}

	Sprite Flag(int country)
	{
		return Resources.Load (country.ToString(), typeof(Sprite)) as Sprite;
	}
}
