using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the coach's message in the match scene; Training() is the one for a ball put in the basket.
/// </summary>
public class sayingcontroller : MonoBehaviour
{
	public static sayingcontroller instance = null;
	public Text sayingTxt;
	public string trainingSaying = "Great shot! Right in the basket.";

	void Awake()
	{
		instance = this;
	}

	public void Training()
	{
		sayingTxt.text = trainingSaying;
		sayingTxt.gameObject.SetActive (true);
	}
}
