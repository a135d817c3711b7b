using UnityEngine;
using System.Collections;

/// <summary>
/// Show-and-hide tween of a status image: it grows in, stays for a moment, then is hidden again.
/// </summary>
public class TweenSequence : MonoBehaviour
{
	public float growTime = 0.25f;
	public float holdTime = 1.5f;

	public void BeginSequence()
	{
		gameObject.SetActive (true);
		StopAllCoroutines ();
		StartCoroutine (SequenceCo ());
	}

	IEnumerator SequenceCo()
	{
		for (float t = 0; t < growTime; t += Time.deltaTime) {
			transform.localScale = Vector3.one * (t / growTime);
			yield return null;
		}
		transform.localScale = Vector3.one;
		yield return new WaitForSeconds (holdTime);
		gameObject.SetActive (false);
	}
}
