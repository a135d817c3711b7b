using UnityEngine;

/// <summary>
/// Holds the bracket of eight: cs has the entries' countries (the player's first), r2 the four who
/// reached round two, r3 the final (0, 1) and the third-place match (2, 3), rankFinal the result.
/// </summary>
public class tournamentcontroller : MonoBehaviour
{
	public static tournamentcontroller instance = null;
	public int[] cs = new int[8];
	public int[] r2 = new int[4];
	public int[] r3 = new int[4];
	public int rankFinal;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
	}
}
