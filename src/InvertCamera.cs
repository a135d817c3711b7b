using UnityEngine;

/// <summary>
/// While enabled, the camera's view is turned half a turn about its own axis, so that the player
/// sitting at the other end of a shared screen sees it upright.
/// </summary>
public class InvertCamera : MonoBehaviour
{
	void OnEnable()
	{
		transform.rotation = transform.rotation * Quaternion.Euler (0, 0, 180);
	}

	void OnDisable()
	{
		transform.rotation = transform.rotation * Quaternion.Euler (0, 0, 180);
	}
}
