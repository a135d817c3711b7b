/*
 * On start, picks the local player's CommandControllerCenter from objects tagged "controller";
 * each frame, logs whether a network server is running.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SceneControllerOnline : MonoBehaviour {

	CommandControllerCenter controller;
	bool did = false;

	// Use this for initialization
	void Start () {
			GameObject[] objects = GameObject.FindGameObjectsWithTag ("controller");
			foreach (GameObject i in objects) {
				if (i.GetComponent<CommandControllerCenter>().isLocalPlayer == true) {
					controller = i.GetComponent<CommandControllerCenter>();
				}
			}
			// Only a local player that is also the server issues the racket spawn command.
			if (controller != null && controller.isServer && controller.isLocalPlayer) {
				controller.CallCmdSpawnRackets();
			}
	}
		
	
	// Update is called once per frame
	void Update () {
		Debug.Log (NetworkServer.active);
	}
		


	public void ready() {

	}

}
