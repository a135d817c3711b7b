using UnityEngine;
using System.Collections;

/// <summary>
/// Moves the object from its place to the target's place over duration seconds.
/// </summary>
public class TweenTransforms : MonoBehaviour
{
	public Transform target;
	public float duration = 1f;

	public void Begin()
	{
		StartCoroutine (MoveCo ());
	}

	IEnumerator MoveCo()
	{
		Vector3 from = transform.position;
		for (float t = 0; t < duration; t += Time.deltaTime) {
			transform.position = Vector3.Lerp (from, target.position, t / duration);
			yield return null;
		}
		transform.position = target.position;
	}
}
