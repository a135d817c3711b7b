/*
 * Handles UI buttons by writing the player's choices into the shared GameManager, playing feedback
 * through AudioManager and moving between scenes. Mode buttons clear the mode flags and set one,
 * so only the chosen mode stays true. Scene changes run through coroutines so a fade or loading
 * screen can appear first. League progress is kept both in GameManager.leagueRound and in the
 * "leagueRound" preference, and the setters update the two together.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class ButtonPress : MonoBehaviour {
	public GameObject chooseCountryOnLeaguePanel,menuPanel,leaguePanel;
	public void Store()
	{
		// Opens the store listing through the platform's URL handler; Voted opens the same page.
		Application.OpenURL("market://details?id=com.example.pingpong3d");
	}
	public void PlaySucess()
	{
		AudioManager.instance.Use();
	}
	
	 public void DoRestore()
    {
        mainmenucontroller.instance.Restore();
    }
	public void RestorePurchase()
	{
		mainmenucontroller.instance.restorePurchasePanel.gameObject.SetActive(true);
	}
	 public void Training()
    {
        // Training and SplitScreen set their own flag while clearing the rest, whereas the Enter
        // methods clear all six and then set one; both leave exactly one mode true.
        GameManager.instance.tournament = false;
        GameManager.instance.league = false;
        GameManager.instance.online = false;
        GameManager.instance.splitscreen = false;
        GameManager.instance.normal = false;
        GameManager.instance.training = true;
    }
	public void QuitApp()
    {
        Application.Quit();
    }
    public void LevelPress(int n)
    {
        GameManager.instance.level=n;
    }
	
	 public void SplitScreen()
    {
        GameManager.instance.splitscreen = true;
        GameManager.instance.tournament = false;
        GameManager.instance.league = false;
        GameManager.instance.online = false;
        GameManager.instance.normal = false;
        GameManager.instance.training = false;

    }
	 public void EnterANormalMatch()
    {
        GameManager.instance.tournament = false;
        GameManager.instance.league = false;
        GameManager.instance.online = false;
        GameManager.instance.normal = false;
        GameManager.instance.training = false;
        GameManager.instance.splitscreen = false;
        GameManager.instance.normal = true;
    }
    public void EnterALeagueMatch()
    {
        GameManager.instance.tournament = false;
        GameManager.instance.league = false;
        GameManager.instance.online = false;
        GameManager.instance.normal = false;
        GameManager.instance.training = false;
        GameManager.instance.splitscreen = false;
        GameManager.instance.league = true;
    }
    public void EnterATournamentMatch()
    {
        GameManager.instance.tournament = false;
        GameManager.instance.league = false;
        GameManager.instance.online = false;
        GameManager.instance.normal = false;
        GameManager.instance.training = false;
        GameManager.instance.splitscreen = false;
        GameManager.instance.tournament = true;
    }
    public void KindOfTournament(int n)
    {
        GameManager.instance.kindOfTournament=n;
    }
    public void EnterAOnlineMatch()
    {
        GameManager.instance.tournament = false;
        GameManager.instance.league = false;
        GameManager.instance.online = false;
        GameManager.instance.normal = false;
        GameManager.instance.training = false;
        GameManager.instance.splitscreen = false;
        GameManager.instance.online = true;
    }
    public void Voted()
    {
        // Sets "voted" to 1 before opening the page, whether or not the player then rates.
        PlayerPrefs.SetInt("voted", 1);
        Application.OpenURL("market://details?id=com.example.pingpong3d");
    }
    public void Restart(int z)
    {
		 // This must run before the coroutine starts, because WaitForSeconds counts scaled time,
		 // so after timeScale0 the 0.8 s wait would never finish.
		 Time.timeScale = 1 ;
         GameObject.Find("Fade").GetComponent<Fading>().Fade();
         StartCoroutine(RestartCo(z));
    }
    IEnumerator RestartCo(int z)
    {
        yield return new WaitForSeconds(0.8f);
        // Scene 2 keeps the current orientation, and any other index is switched to LandscapeLeft
        // before loading.
        if (z != 2)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        Application.LoadLevel(z);
    }
    public void MyCountryPress(int n)
    {
        GameManager.instance.p1Country=n;
    }
    public void OpponentCountryPress(int n)
    {
        GameManager.instance.p2Country=n;
    }
    IEnumerator LoadCo(int n)
    {
        // A zero wait still suspends until the next frame, so the loading screen enabled in
        // LoadScene can appear before the load.
        yield return new WaitForSeconds(0);
        // Destroys every object tagged "unet" and then "Player" present at this point, since any
        // kept with DontDestroyOnLoad would otherwise survive into scene n.
        GameObject[] tagged =GameObject.FindGameObjectsWithTag("unet");
        foreach (GameObject target in tagged)
        {
            if (target != null)
            {
                Destroy(target);
            }
        }
        tagged = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject target in tagged)
        {
            if (target != null)
            {
                Destroy(target);
            }
        }
        Application.LoadLevel(n);
    }
    public void LoadScene(int n)
    {
        loadingmanager.instance.Active();
        StartCoroutine(LoadCo(n));
    }
    public void QuitAMatch()
    {
        // A tournament match returns to scene 3 and any other mode to scene 1, both in
        // LandscapeLeft.
        if (GameManager.instance.tournament)
        { 
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Application.LoadLevel(3);
        }
        else
        { 
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Application.LoadLevel(1);
        }
    }
	public void LeaguePress()
    {
        // A leagueRound of 0 means no league is under way, so the country picker slides in;
        // otherwise the league panel slides in directly.
        if (GameManager.instance.leagueRound == 0)
        {
            chooseCountryOnLeaguePanel.GetComponent<movingpanel>().MoveToCenter();
            menuPanel.GetComponent<movingpanel>().MoveToLeft();
        }
        else
        {
			menuPanel.GetComponent<movingpanel>().MoveToLeft();
			leaguePanel.GetComponent<movingpanel>().MoveToCenter();
        }
    }
	public void TournamentPress(int i)
    {
		GameManager.instance.kindOfTournament = i;
		// Starts a fresh tournament of kind i at round 1 before GameManager's
		// EnterATournamentMatch runs.
		GameManager.instance.tournamentRound = 1;
		GameManager.instance.EnterATournamentMatch();
	}
	public void EnterLeaguePress()
    {
        // Writes the preference and the GameManager field together so the saved and running league
        // states agree; ReLeaguePress resets both to 0.
        PlayerPrefs.SetInt("leagueRound", 1);
        GameManager.instance.leagueRound=1;
    }
    public void ReLeaguePress()
    {
        PlayerPrefs.SetInt("leagueRound",0);
        GameManager.instance.leagueRound=0;
    }
	
	
	// Update is called once per frame
	void Update () {
	
	}
	public void PlayPos()
	{
		AudioManager.instance.PLAYPOS();
	}
    public void PlayItems()
    {
        AudioManager.instance.Items();
    }
	public void PlayNeg()
	{
		AudioManager.instance.PLAYNEG();
	}
	public void timeScale0()
	{
		// Pauses everything driven by scaled time; Restart sets it back to 1 before it fades.
		Time.timeScale = 0;
	}
	public void timeScale1()
	{
		Time.timeScale = 1;
	}
}
