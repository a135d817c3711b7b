/*
 * Plays the game's sound effects from one object that persists across scenes and is reached
 * through the static instance. Every play method first checks the "SOUND" preference and plays
 * only when it is 0, and a missing key reads as 0, so sound is on by default. Taps and match
 * results go to SOUND, shop and item sounds to SOUND2, and ball hits and collisions to SOUND3, so
 * stopping one source leaves the others playing. Update starts or disables the SFX source
 * separately, using the "MUSIC" preference.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
	
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, where the copy that wakes last replaces any earlier one, so callers reach the
	/// newest object.
	/// </summary>
	public static AudioManager instance = null;

    public AudioClip positiveTap;
    public AudioClip negativeTap;
    public AudioClip win;
	public AudioClip lose;
    public AudioClip start;
    public AudioClip wave;
	public AudioClip collide;
	public AudioClip hit;
	public AudioClip winP;
	public AudioClip normal;
	public AudioClip swipe;
	public AudioClip floorCollide;
	public AudioClip slide;
	public AudioClip riseBar,firework,shop,clickItems,successUse,loseGame;
	public Button button;
	public AudioSource SOUND,SFX;
    public AudioSource SOUND2;
    public AudioSource SOUND3;

    public void Firework()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND2.PlayOneShot(firework,0.5f);
        }
    }
    public void LoseGame()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND2.PlayOneShot(loseGame, 0.5f);
        }
    }
    public void Use()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND2.PlayOneShot(successUse);
        }
    }
    public void Items()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND2.PlayOneShot(clickItems);
        }
    }
    public void Shop()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND2.PlayOneShot(shop);
        }
    }
    public void RiseBar()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND.PlayOneShot(riseBar);
        }
    }
	void Awake()
	{
		// When a second copy wakes, for example on reloading a scene that holds one, the older
		// persistent object is destroyed and the new one takes over with its own inspector
		// references, such as button.
		if (AudioManager.instance == null)
			AudioManager.instance = this;
		else {
			Destroy(AudioManager.instance.gameObject);
			AudioManager.instance = this;
		}
			DontDestroyOnLoad(gameObject);
	}
	public void mute()
	{
		// Toggles between 0 (on) and 1 (muted): 1-0 gives 1 and 1-1 gives 0; a tap then plays only
		// when sound has just been turned back on.
		PlayerPrefs.SetInt("SOUND",1-PlayerPrefs.GetInt("SOUND"));
		if (PlayerPrefs.GetInt("SOUND") == 0)
		{
			AudioManager.instance.PLAYPOS();
		}
		// Loads the sprite "sound0" or "sound1" from Resources to match the new state, so button
		// must be assigned.
		button.GetComponent<Image>().sprite = Resources.Load("sound"+PlayerPrefs.GetInt("SOUND").ToString(), typeof(Sprite)) as Sprite;
	}

	void Start ()
	{
	
	}
    public void PLAYSWIPE()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND.PlayOneShot(swipe);
        }
    }
	 public void PLAYFLOOR()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND3.PlayOneShot(floorCollide,0.5f);
        }
    }
	 public void Slide()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND3.PlayOneShot(slide,0.5f);
        }
    }
    public void PLAYPOS()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            AudioManager.instance.SOUND.PlayOneShot(positiveTap);
        }
    }
    public void PLAYNEG()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
             SOUND.PlayOneShot(negativeTap, 0.3f);
        }
    }
    /// <summary>
    /// Stops every clip on SOUND, including one-shots still sounding, but not those on SOUND2 or
    /// SOUND3.
    /// </summary>
    public void STOP()
    {
        SOUND.Stop();
    }
    public void ButtPos()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND.PlayOneShot(positiveTap);
        }
    }
    public void PlayWin()
    {
		if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            // Raises the audience flag on the offline scene controller, and WaitCo lowers it 6.59
            // s later. Stopping SOUND before the cheer keeps it from mixing with taps still
            // playing on that source.
            SceneControllerOffline.instance.audience = true;
            StartCoroutine(WaitCo());
            SOUND.Stop();
            SOUND.PlayOneShot(winP);
        }
    }
    public void PlayWinMatch()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND.PlayOneShot(win);
        }
    }
    public void PlayStart()
    {
       if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND.PlayOneShot(start);
        }
    }
	 public void PlayHit1()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND3.PlayOneShot(hit);
        }
    }
	 public void PlayHit1Normal()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            // The same hit clip is scaled by strength: 0.4 here, 0.65 for spin, 0.75 for PlayHit2
            // and full volume for PlayHit1.
            SOUND3.PlayOneShot(hit,0.4f);
        }
    }
	public void PlayHit1Spin()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND3.PlayOneShot(hit, 0.65f);
        }
    }
	 public void PlayHit2()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND3.PlayOneShot(hit,0.75f);
        }
    }
    public void PlayLose()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND.PlayOneShot(lose);
        }
    }
	 public void PlayCollide1()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND3.PlayOneShot(collide);
        }
    }
    public void PlayWave()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SceneControllerOffline.instance.audience = true;
            StartCoroutine(WaitCo());
            SOUND.Stop();
            SOUND.PlayOneShot(wave);
        }
    }
    IEnumerator WaitCo()
    {
        // This waits in scaled time, so while Time.timeScale is 0 the flag stays raised.
        yield return new WaitForSeconds(6.59f);
        SceneControllerOffline.instance.audience = false;
    }
     public void PlayCollide2()
    {
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            SOUND3.PlayOneShot(collide,0.75f);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // SFX is governed by "MUSIC" rather than "SOUND": a value of 1 disables the source, and
        // any other value enables it.
        if (PlayerPrefs.GetInt("MUSIC") == 1)
        {
            SFX.enabled = false;
        }
        else
        {
            SFX.enabled = true;
            // Only in build index 1 is SFX restarted whenever it is found stopped, so it repeats
            // there.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 && SFX.isPlaying==false)
            {
                SFX.Play();
            }
        }
    }
}
