using UnityEngine;

/// <summary>
/// The racket shop on the menu's Store panel. kind is 2 once the buy-all purchase has unlocked every
/// racket (PlayerPrefs "BUYALL" 1), else 0: rackets are earned one by one.
/// </summary>
public class racketcontroller : MonoBehaviour
{
	public static racketcontroller instance = null;
	public int kind;

	void Awake()
	{
		instance = this;
		UpKind ();
	}

	public void UpKind()
	{
		kind = PlayerPrefs.GetInt ("BUYALL") == 1 ? 2 : 0;
	}

	/// <summary>
	/// With every racket unlocked, the menu's racket indicator is refreshed; the racket in use is kept.
	/// </summary>
	public void Check()
	{
		if (kind == 2)
			mainmenucontroller.instance.MyRacket ();
	}
}
