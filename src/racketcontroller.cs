using UnityEngine;

/// <summary>
/// The racket shop in the menu. kind is the shown racket's state: 0 locked, 1 owned, 2 every racket
/// unlocked by the buy-all purchase (PlayerPrefs "BUYALL").
/// </summary>
public class racketcontroller : MonoBehaviour
{
	public static racketcontroller instance = null;
	public int kind;
	public int shown;

	void Awake()
	{
		instance = this;
		UpKind ();
	}

	public void UpKind()
	{
		if (PlayerPrefs.GetInt ("BUYALL") == 1) {
			kind = 2;
		} else if (shown <= PlayerPrefs.GetInt ("racket")) {
			kind = 1;
		} else {
			kind = 0;
		}
	}

	/// <summary>
	/// With every racket unlocked, the shown one is taken into use and the menu's indicator follows.
	/// </summary>
	public void Check()
	{
		PlayerPrefs.SetInt ("racket", shown);
		mainmenucontroller.instance.MyRacket ();
	}
}
