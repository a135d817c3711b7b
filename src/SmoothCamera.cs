using UnityEngine;

public class SmoothCamera : MonoBehaviour {

	//various configuration parameters of simple behavior of camera should be public, so that you can edit them from editor
	public Vector3 lookAt;
	public Vector3 origin;
	public Transform originObject;
	public Transform traning_fail_view;
	public Transform oldtransform;

	public Transform traning_fail_view2;
	private Vector3 oldP;
	private Quaternion oldR;
	public bool view = false;
	private bool smooth = false;
	private float cameraSpeed = 1.5f; //the action on the camera can be accured with higher or lower speed
	public Vector3 offset = new Vector3 (0, 1.32f, -3.12f);
	//default offset of the camera from the target point; a value set in the Unity editor overrides it.

	public void MoveToTraining (){
		// Saves the current pose so TurnBack can restore it. MoveToTraining2 does not save, so
		// TurnBack returns to the pose from before MoveToTraining.
		oldP = transform.position;
		oldR = transform.rotation;
		// Stops LateUpdate from gliding the camera back while a fixed view is shown.
		view = true;
		transform.position = traning_fail_view.position;	
		transform.rotation = traning_fail_view.rotation;
	}

	public void MoveToTraining2 (){
		transform.position = traning_fail_view2.position;	
		transform.rotation = traning_fail_view2.rotation;
	}

	public void TurnBack(){
		view = false;
		transform.position = oldP;
		transform.rotation = oldR;
	}


	void Start () {
		origin = originObject.transform.position;
		lookAt = origin;
		// Starts the camera already on its target, so it only glides once lookAt changes.
		transform.position = origin + offset;
	}

	// LateUpdate is called once per frame, but after all Update() are called on all game objects.
	void LateUpdate () {
		if (view) {
			return;
		}
		//while we don't reach the target point, we shift our camera towards the target point
		if (Vector3.Distance (lookAt + offset, transform.position) < 0.05f) {
			//if we reached the distance, then make the camera position to be taget position, so that we don't move it anymore any far
			transform.position = lookAt + offset;
		} else {
			// Moves cameraSpeed units per second toward the target; at 60 fps that is 0.025 units
			// per frame.
			transform.position = transform.position + ((((lookAt + offset) - transform.position).normalized) * this.cameraSpeed) * Time.deltaTime;
		}

	}

}
