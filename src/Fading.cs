using UnityEngine;
using System.Collections;

/// <summary>
/// Draws a full-screen overlay on every OnGUI call, and its alpha moves towards the current fadeDir
/// each time, so an overlay left at alpha 1 keeps the screen covered.
/// </summary>
public class Fading : MonoBehaviour 
{

	public static Fading instance = null;

	public Texture2D  	fadeOutTexture;		// The texture that will overlay the screen. This can be a black image or a loading graphic
	public float    	fadeSpeed ;		// The fading speed

	public  int indBuild;

	private int drawDepth = -1000; 	// The texture's order in the draw hierarchy: a low number means it renders on top
	private float alpha = 0.0f; 	// The texture's default the alpha value
	private int fadeDir = -1; 		// The direction of the fade: in = -1 or out = 1

	
	// Use this for initialization
	void Start () 
	{

		// Start reassigns instance with no duplicate check, so the last Fading to start is the one
		// other scripts reach.
		instance = this;

	}//eof Start

	void OnGUI()
	{

		// Fade in or out is based on the fade direction and the fade speed and is scaled by the Time.deltatime so it's frame independent

		alpha += fadeDir * fadeSpeed * Time.deltaTime;

		// Force (clamp) the number ber 0 and 1 because GUI colours can't go belie 0 or above 1

		alpha = Mathf.Clamp01(alpha);


		// Set color of our GUI (in this case ur texture). All color values remain the same & the alpha is set to the alpha variable 

		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);

		GUI.depth = drawDepth; // Make the black texture render on top (drawn last)

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height) , fadeOutTexture);

	}//OnGUI

	public void Fade()	{
		
		StartCoroutine("LetsFade");

	}//Fade

	
	public IEnumerator LetsFade() 
	{
		float fadeTime = BeginFade(1); // Fade out

		// A full 0-to-1 fade takes 1/fadeSpeed seconds; at 0.5 that is a 2 second wait.
		yield return new WaitForSeconds(fadeTime); // Wait for fadeTime Seconds for the fade to complete

		// In split screen the overlay stays opaque after fading out.
		if (GameManager.instance.splitscreen) {

				// Do nothing
		} else {

			// fadeDir is still 1 here unless another BeginFade call changed it during the wait.
			if (fadeDir == 1) {
			
				BeginFade (-1);//Fade in
			}
		}

	}//eof LetsFade


	public float BeginFade (int direction)
	{
		
		fadeDir = direction;

		return (1 / fadeSpeed);				// Return the time a full fade takes so it's easy to time the Application.LoadLevel() function
	}//eof BeginFade

	public void FadeInMenu(){

		// Starts fully covered so the menu appears by clearing from black.
		alpha=1;
		BeginFade (-1);

	}//FadeInMenu
	void OnLevelWasLoaded()
	{
	}
}
