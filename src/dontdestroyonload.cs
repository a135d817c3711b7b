using UnityEngine;

public class dontdestroyonload : MonoBehaviour {

	void Start () {
		// Keeps this object alive across scene loads from Start onward.
		DontDestroyOnLoad (this);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
