/*
 * Runs the main menu scene. On start it removes objects tagged r1 and r2 and shows stored stats
 * and coins. It also shows the profile level, stars and progress bar, and rebuilds the league
 * table once a league has begun. The music, sound and graphics toggles flip 0/1 flags in
 * PlayerPrefs, and Update copies the sound and music flags onto on/off icons every frame. League
 * state is kept only in PlayerPrefs: SetupLeague writes keys p1 to p8 (Name, Score, Star, Country,
 * Win, Rank), and SortLeague reads them and adds round-plus-slot rank keys. Awake assigns the
 * static instance before Start runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class mainmenucontroller : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the menu controller that woke most recently.
    /// </summary>
    public static mainmenucontroller instance = null;
    public GameObject mainMenuPanel;
    public GameObject tournamentPanel;
    public GameObject restorePurchasePanel;
    /// <summary>
    /// League table rows in rank order, at least eight. SortLeague reads each row's children by
    /// index: 0 rank, 1 name, 2 star container, 3 flag image, 4 wins, 5 score, 6 rank-change
    /// arrows.
    /// </summary>
    public GameObject[] listPlayerLeague;
    public Text coinsTxt;
    public Text scoreTxt;
    public Text p1LeagueName;
    public Text p2LeagueName;
    public Text levelText;
    public Text matchesRemainingTxt;
    public Text levelText2;
    public Text f2;
    public Text f3;
    public Text f1;
    public Text w1;
    public Text w3;
    public Text w2;
    public Text s1;
    public Text s2;
    public Text s3;
    public Text rankLeagueTxt;
    public Image p2LeagueImage;
    public Image p1LeagueImage;
    public Image pointLevelImage;
    public GameObject stars;
    public GameObject replayLeagueButton;
    public GameObject vsTxt;
    public GameObject imagePlayer2;
    public GameObject playButton;
    public GameObject imagePlayer1;
    public Image myRacketImage;
    /// <summary>
    /// Both arrays are indexed by profileLevel - 1, so each needs at least as many entries as the
    /// highest profile level; pointPerLevels is only logged.
    /// </summary>
    public string[] levelNames;
    public int[] pointPerLevels;

    /// <summary>
    /// Shows High while the graphic flag is 0 and Low otherwise.
    /// </summary>
    public Text graTxt;
    public GameObject im3;
    public GameObject im4;
    public GameObject im5;
    /// <summary>
    /// sO/sOf are the sound on/off icons and mO/mOf the music icons; Update keeps exactly one of
    /// each pair active.
    /// </summary>
    public GameObject sO;
    public GameObject sOf;
    public GameObject mO;
    public GameObject mOf;

    public void Music()
    {
        // Flags use 0 for on and 1 for off, and 1 - x swaps them, so an unset key (read as 0)
        // becomes 1 on the first press.
        PlayerPrefs.SetInt("MUSIC", 1 - PlayerPrefs.GetInt("MUSIC"));
        // Only the switch to 0 (music on) touches the audio source here; the other direction leaves
        // it as it is.
        if (PlayerPrefs.GetInt("MUSIC") == 0)
        {
            AudioManager.instance.SFX.enabled = true;

            if (!AudioManager.instance.SFX.isPlaying)
            {
                AudioManager.instance.SFX.Play();
            }
        }
    }
    public void Sound()
    {
        // Only the stored flag changes here; the icons catch up in the next Update.
        PlayerPrefs.SetInt("SOUND", 1 - PlayerPrefs.GetInt("SOUND"));
    }

    public void Restore()
    {
        // The purchase and ad flags are written to 0 before UpKind and the banner call run, so
        // those calls see the new values.
        PlayerPrefs.SetInt("BUYALL", 0);
        PlayerPrefs.SetInt("b5", 0);
        PlayerPrefs.SetInt("t5", 0);
        PlayerPrefs.SetInt("ads", 0);
        racketcontroller.instance.UpKind();
        banner.instance.bannerView.Show();
    }
    void Update()
    {
        // Polling each frame lets the icons follow flag changes from Sound, Music or anywhere else
        // without a separate refresh call.
        if (PlayerPrefs.GetInt("SOUND") == 0)
        {
            sO.gameObject.SetActive(true);
            sOf.gameObject.SetActive(false);
        }
        else
        {
            sO.gameObject.SetActive(false);
            sOf.gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("MUSIC") == 0)
        {
            mO.gameObject.SetActive(true);
            mOf.gameObject.SetActive(false);
        }
        else
        {
            mO.gameObject.SetActive(false);
            mOf.gameObject.SetActive(true);
        }
        // Escape, which is also the Android back key in Unity, closes the visible panel by
        // invoking the onClick of that panel's first child, which must hold a Button.
        if (Input.GetKeyDown("escape"))
        {
            GameObject canvas = GameObject.Find("Canvas");
            foreach (Transform panel in canvas.transform)
            {
                Debug.Log(panel.position.x);
                if (panel.gameObject.activeInHierarchy)
                {
                    // The visible panel is the one whose local x is exactly 0, so a panel still
                    // mid-slide does not match.
                    if (panel.transform.localPosition.x == 0)
                    {
                        panel.GetChild(0).GetComponent<Button>().onClick.Invoke();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the first twenty child marks of the racket image to white, then paints a prefix of
    /// them yellow by stored racket index: 0 lights 2, 1 lights 4, 2 lights 8, 3 lights 10, 4
    /// lights 13 and 5 lights 18. Any other index leaves all of them white. The image needs at
    /// least twenty children.
    /// </summary>
    public void MyRacket()
    {
        for (int vp = 0; vp <= 19; vp++)
        {
            Color col;
            // TryParseHtmlString accepts named colors such as white and yellow as well as hex
            // strings.
            ColorUtility.TryParseHtmlString("white", out col);
            myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
        }
        if (PlayerPrefs.GetInt("racket") == 0)
        {
            for (int vp = 0; vp <= 1; vp++)
            {
                Color col;
                ColorUtility.TryParseHtmlString("yellow", out col);
                myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
            }
        }
        else if (PlayerPrefs.GetInt("racket") == 1)
        {
            for (int vp = 0; vp <= 3; vp++)
            {
                Color col;
                ColorUtility.TryParseHtmlString("yellow", out col);
                myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
            }
        }
        else if (PlayerPrefs.GetInt("racket") == 2)
        {
            for (int vp = 0; vp <= 7; vp++)
            {
                Color col;
                ColorUtility.TryParseHtmlString("yellow", out col);
                myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
            }
        }
        else if (PlayerPrefs.GetInt("racket") == 3)
        {
            for (int vp = 0; vp <= 9; vp++)
            {
                Color col;
                ColorUtility.TryParseHtmlString("yellow", out col);
                myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
            }
        }
        else if (PlayerPrefs.GetInt("racket") == 4)
        {
            for (int vp = 0; vp <= 12; vp++)
            {
                Color col;
                ColorUtility.TryParseHtmlString("yellow", out col);
                myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
            }
        }
        else if (PlayerPrefs.GetInt("racket") == 5)
        {
            for (int vp = 0; vp <= 17; vp++)
            {
                Color col;
                ColorUtility.TryParseHtmlString("yellow", out col);
                myRacketImage.transform.GetChild(vp).GetComponent<Image>().color = col;
            }
        }
        // The sprite comes from the Resources path racket plus the index, for example racket3. If
        // no asset is found, Resources.Load returns null and the image's sprite is cleared.
        myRacketImage.GetComponent<Image>().sprite = Resources.Load("racket" + PlayerPrefs.GetInt("racket"), typeof(Sprite)) as Sprite;
    }

    public void GraphicButtonPress(int k)
    {
        // k == 1 flips the graphic flag and then refreshes the label; any other k only refreshes
        // the label, and Start calls it that way with 0.
        if (k == 1)
        {
            if (PlayerPrefs.GetInt("graphic") == 0)
            {
                PlayerPrefs.SetInt("graphic", 1);
            }
            else
            {
                PlayerPrefs.SetInt("graphic", 0);
            }
            if (PlayerPrefs.GetInt("graphic") == 0)
            {
                graTxt.text = "High";
            }
            else
            {
                graTxt.text = "Low";
            }
        }
        else if (PlayerPrefs.GetInt("graphic") == 0)
        {
            graTxt.text = "High";
        }
        else
        {
            graTxt.text = "Low";
        }
    }

    /// <summary>
    /// Start calls this by name after one second; its body is empty.
    /// </summary>
    public void Tapjoy()
    {
    }
    // Use this for initialization
    void Start()
    {

        // Removes every object tagged r1 or r2 that exists when the menu starts.
        foreach (GameObject item in GameObject.FindGameObjectsWithTag("r1"))
        {
            if (item != null) Destroy(item);
        }
        foreach (GameObject item in GameObject.FindGameObjectsWithTag("r2"))
        {
            if (item != null) Destroy(item);
        }
        Invoke("Tapjoy", 1f);


        if (loadingmanager.instance != null) loadingmanager.instance.Deactive();

        GraphicButtonPress(0);
        // The fade-in runs only when GameManager asks for it. The flag is cleared right after, so
        // the next menu load fades only if something sets the flag again.
        if (GameManager.instance.fade)
        {
            Fading.instance.FadeInMenu();
        }
        GameManager.instance.fade = false;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        MyRacket();
        // Unset stat keys read as 0 and show as "0".
        f2.text = PlayerPrefs.GetInt("f2").ToString();
        f3.text = PlayerPrefs.GetInt("f3").ToString();
        f1.text = PlayerPrefs.GetInt("f1").ToString();
        w2.text = PlayerPrefs.GetInt("w2").ToString();
        w3.text = PlayerPrefs.GetInt("w3").ToString();
        w1.text = PlayerPrefs.GetInt("w1").ToString();
        s2.text = PlayerPrefs.GetInt("s2").ToString();
        s3.text = PlayerPrefs.GetInt("s3").ToString();
        s1.text = PlayerPrefs.GetInt("s1").ToString();
        coinsTxt.text = GameManager.instance.format(GameManager.instance.coins);
        // Loads the saved round into GameManager so that SortLeague and GetNextMatchLeagueIndex
        // use it.
        GameManager.instance.leagueRound = PlayerPrefs.GetInt("leagueRound");
        if (!GameManager.instance.tapjoy)
        {
            // The text reads score/threshold, where the threshold is scorePerLevels[profileLevel -
            // 1]. The index is taken before the profileLevel >= 1 check below, so profileLevel
            // must already be at least 1 here.
            scoreTxt.text = GameManager.instance.score.ToString() + "/" + GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1].ToString();
            adjustPointLevelImage();

            if (GameManager.instance.profileLevel >= 1)
            {
                levelText.text = "Level " + GameManager.instance.profileLevel.ToString() + " " + levelNames[GameManager.instance.profileLevel - 1];
                // Turns on the first NumStars() children of stars and skips any index past the
                // child count. For example, profileLevel 5 gives 2 stars, so children 0 and 1 are
                // shown.
                for (int vp = 0; vp <= NumStars() - 1; vp++)
                {
                    if (stars.transform.GetChildCount() >= (vp + 1))
                        stars.transform.GetChild(vp).transform.gameObject.SetActive(true);
                }
            }
            else
            {
                levelText.gameObject.SetActive(false);
                levelText2.gameObject.SetActive(true);
            }
        }
        // Round 0 means no league has started, so the table is built only from round 1 on.
        if (GameManager.instance.leagueRound >= 1)
        {
            SortLeague();
        }
    }

    /// <summary>
    /// Maps profile level to a star count by thresholds: up to 1 gives 0, 2–3 give 1, 4–7 give 2,
    /// 8–12 give 3, 13–20 give 4, 21–30 give 5, 31–50 give 6, and anything above 50 gives 8.
    /// </summary>
    public int NumStars()
    {
        if (GameManager.instance.profileLevel <= 1) return 0;
        else if (GameManager.instance.profileLevel <= 3) return 1;
        else if (GameManager.instance.profileLevel <= 7) return 2;
        else if (GameManager.instance.profileLevel <= 12) return 3;
        else if (GameManager.instance.profileLevel <= 20) return 4;
        else if (GameManager.instance.profileLevel <= 30) return 5;
        else if (GameManager.instance.profileLevel <= 50) return 6;
        else if (GameManager.instance.profileLevel <= 100) return 8;
        else return 8;
    }

    public void UpdateCoin()
    {
        coinsTxt.text = GameManager.instance.format(GameManager.instance.coins);
    }

    /// <summary>
    /// Redraws the profile area after a score or level change, repeating Start's progress, score
    /// and star steps.
    /// </summary>
    public void LevelUpdate()
    {
        levelText.gameObject.SetActive(true);
        // Hiding up to 21 star children first means stars left over from an earlier, larger count
        // do not stay on when fewer are shown again.
        for (int vp = 0; vp <= 20; vp++)
        {
            if (stars.transform.GetChildCount() >= (vp + 1))
                stars.transform.GetChild(vp).transform.gameObject.SetActive(false);
        }
        adjustPointLevelImage();
        scoreTxt.text = GameManager.instance.score.ToString() + "/" + GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1].ToString();
        if (GameManager.instance.profileLevel >= 1)
        {
            levelText.text = "Level " + GameManager.instance.profileLevel.ToString() + " " + levelNames[GameManager.instance.profileLevel - 1];
            for (int vp = 0; vp <= NumStars() - 1; vp++)
            {
                if (stars.transform.GetChildCount() >= (vp + 1))
                    stars.transform.GetChild(vp).transform.gameObject.SetActive(true);


            }
        }
        else
        {
            levelText.gameObject.SetActive(true);
            levelText2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shifts the bar image sideways by its own width times (score - threshold) / threshold. With a
    /// threshold of 100 and a score of 25, the factor is -0.75, so the bar sits three quarters of
    /// its width to the left; at a score of 100 it sits at x 0. Multiplying by 1f makes the
    /// division floating point.
    /// </summary>
    public void adjustPointLevelImage()
    {
        Debug.Log(pointPerLevels[GameManager.instance.profileLevel - 1]);
        pointLevelImage.GetComponent<RectTransform>().localPosition = new Vector3(pointLevelImage.GetComponent<RectTransform>().rect.width * ((GameManager.instance.score * 1f - GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1]) / GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1]), pointLevelImage.GetComponent<RectTransform>().localPosition.y, pointLevelImage.GetComponent<RectTransform>().localPosition.z);

    }

    /// <summary>
    /// Starts a fresh league by writing eight entrants into PlayerPrefs slots p1 to p8, each with
    /// zero score and wins and a rank equal to its slot. Slot 1 is always the player, named You,
    /// with GameManager's star and country; the other slots are fixed opponents. A country number
    /// also serves as that country's flag sprite name.
    /// </summary>
    public void SetupLeague()
    {
        matchesRemainingTxt.text = "ROUND: " + GameManager.instance.leagueRound.ToString() + "/7";
        // Array order fixes the slot numbers, and GetNextMatchLeagueIndex relies on that order
        // when it picks opponents.
        PlayerOfLeague[] a = new PlayerOfLeague[8]
        {
            new PlayerOfLeague ("You",GameManager.instance.star,GameManager.instance.p1Country),
             new PlayerOfLeague ("Ryo Yamada",0,8),
             new PlayerOfLeague ("Lars Lindegren",0,14),
             new PlayerOfLeague ("Kim Yu-Na",0,8),
             new PlayerOfLeague ("Jason Benson",2,15),
             new PlayerOfLeague ("Sandra Bauer",1,6),
             new PlayerOfLeague ("Svetlana LindegrenLeonova",2,13),
             new PlayerOfLeague ("Hu Chen",3,9)
        };

        for (int vp = 1; vp <= 8; vp++)
        {
            PlayerPrefs.SetString("p" + vp.ToString() + "Name", a[vp - 1].username);
            PlayerPrefs.SetInt("p" + vp.ToString() + "Score", 0);
            PlayerPrefs.SetInt("p" + vp.ToString() + "Star", a[vp - 1].star);
            PlayerPrefs.SetInt("p" + vp.ToString() + "Country", a[vp - 1].country);
            PlayerPrefs.SetInt("p" + vp.ToString() + "Win", 0);
            PlayerPrefs.SetInt("p" + vp.ToString() + "Rank", vp);
        }
    }

    /// <summary>
    /// Maps the round to the opponent's slot. Rounds 1 to 7 meet slots 5, 2, 3, 4, 8, 7, 6, so each
    /// of slots 2–8 is met once. Any other round gives 0, which is not a slot SetupLeague writes.
    /// </summary>
    public int GetNextMatchLeagueIndex()
    {
        switch (GameManager.instance.leagueRound)
        {
            case 1:
                return 5;
            case 2:
                return 2;
            case 3:
                return 3;
            case 4:
                return 4;

            case 5:
                return 8;
            case 6:
                return 7;
            case 7:
                return 6;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Ranks the eight slots by stored score and saves each slot's rank for this round. It then
    /// fills the table rows, marks rank changes since the previous round, and loads the next
    /// opponent into GameManager.
    /// </summary>
    public void SortLeague()
    {
        matchesRemainingTxt.text = "ROUND: " + GameManager.instance.leagueRound.ToString() + "/7";
        if (GameManager.instance.leagueRound == 7) matchesRemainingTxt.text = "FINAL ROUND";
        // Index 0 is left unused so that entries line up with the 1-based slot numbers.
        int[] playerID = new int[9];
        for (int vp = 1; vp <= 8; vp++)
        {
            playerID[vp] = vp;
        }

        for (int vp = 1; vp <= 8; vp++)
        {
            PlayerPrefs.SetInt("p" + playerID[vp].ToString() + "Rank", vp);
        }

        // Exchange sort, highest score first: each position vp swaps with any later slot that
        // scores more. Example: with slot 1 at 3 points and slots 2 and 3 at 6, the order goes
        // [1,2,3], then [2,1,3], then [2,3,1].
        for (int vp = 1; vp <= 7; vp++)
        {
            for (int other = vp + 1; other <= 8; other++)
            {
                int score1 = PlayerPrefs.GetInt("p" + playerID[vp] + "Score");
                int win1 = PlayerPrefs.GetInt("p" + playerID[vp] + "Win");
                int score2 = PlayerPrefs.GetInt("p" + playerID[other] + "Score");
                int win2 = PlayerPrefs.GetInt("p" + playerID[other] + "Win");

                if (score1 < score2)
                {
                    int temp = playerID[vp];
                    playerID[vp] = playerID[other];
                    playerID[other] = temp;
                }
            }
        }

        for (int vp = 1; vp <= 8; vp++)
        {
            // Stores the rank under a key made of the round followed by the slot, so round 3, slot
            // 5, rank 2 writes key "35" = 2.
            PlayerPrefs.SetInt(GameManager.instance.leagueRound.ToString() + playerID[vp].ToString(), vp);
        }
        for (int vp = 1; vp <= 8; vp++)
        {

            if (GameManager.instance.leagueRound >= 1)
            {
                listPlayerLeague[vp - 1].transform.GetChild(0).GetComponent<Text>().text =vp.ToString() + ".";
            }
            else
            {
                listPlayerLeague[vp - 1].transform.GetChild(0).GetComponent<Text>().text = "---";
            }

            listPlayerLeague[vp - 1].transform.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetString("p" + playerID[vp].ToString() + "Name");
            // The flag sprite is loaded from Resources under the country number as its name.
            listPlayerLeague[vp - 1].transform.GetChild(3).GetComponent<Image>().sprite = Resources.Load(PlayerPrefs.GetInt("p" + playerID[vp].ToString() + "Country").ToString(), typeof(Sprite)) as Sprite;
            listPlayerLeague[vp - 1].transform.GetChild(4).GetComponent<Text>().text = PlayerPrefs.GetInt("p" + playerID[vp].ToString() + "Win").ToString();
            listPlayerLeague[vp - 1].transform.GetChild(5).GetComponent<Text>().text = PlayerPrefs.GetInt("p" + playerID[vp].ToString() + "Score").ToString();
            // Enables one child of the star container per star, up to the number of children.
            // Children beyond the star count keep whatever state they had.
            int starTemp = PlayerPrefs.GetInt("p" + playerID[vp].ToString() + "Star");
            foreach (Transform item in listPlayerLeague[vp - 1].transform.GetChild(2).transform)
            {
                if (starTemp == 0) break;
                item.gameObject.SetActive(true);
                starTemp--;
            }

            // From round 2 on, last round's rank is compared with this one. A larger previous rank
            // number means the slot climbed: the first arrow shows the gain in green, for example
            // 5 to 2 shows 3. A smaller one means it dropped: the second arrow shows a negative
            // difference, for example 2 to 4 shows -2.
            if (GameManager.instance.leagueRound >= 2)
            {
                if (PlayerPrefs.GetInt((GameManager.instance.leagueRound - 1).ToString() + playerID[vp].ToString()) > PlayerPrefs.GetInt(GameManager.instance.leagueRound.ToString() + playerID[vp].ToString()))
                {
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(0).gameObject.SetActive(true);
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(0).GetChild(0).GetComponent<Text>().text = (PlayerPrefs.GetInt((GameManager.instance.leagueRound - 1).ToString() + playerID[vp].ToString()) - PlayerPrefs.GetInt(GameManager.instance.leagueRound.ToString() + playerID[vp].ToString())).ToString();
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(0).GetChild(0).GetComponent<Text>().color = Color.green;
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                }
            }
            if (GameManager.instance.leagueRound >= 2)
                if (PlayerPrefs.GetInt((GameManager.instance.leagueRound - 1).ToString() + playerID[vp].ToString()) < PlayerPrefs.GetInt(GameManager.instance.leagueRound.ToString() + playerID[vp].ToString()))
                {
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(1).gameObject.SetActive(true);
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(1).GetChild(0).GetComponent<Text>().text = (PlayerPrefs.GetInt((GameManager.instance.leagueRound - 1).ToString() + playerID[vp].ToString()) - PlayerPrefs.GetInt(GameManager.instance.leagueRound.ToString() + playerID[vp].ToString())).ToString();
                    Color col = new Color();
                    // Parses a hex RGBA string for the drop figure; if parsing fails, col stays at
                    // its default.
                    ColorUtility.TryParseHtmlString("#E91D60FF", out col);
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(1).GetChild(0).GetComponent<Text>().color = col;
                    listPlayerLeague[vp - 1].transform.GetChild(6).transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                }
        }


        // The player's country is read back from slot 1, where SetupLeague placed the player.
        GameManager.instance.p1Country = PlayerPrefs.GetInt("p1Country");
        p1LeagueImage.sprite = Resources.Load(GameManager.instance.p1Country.ToString(), typeof(Sprite)) as Sprite;
        p1LeagueName.text = "You";


        // The coming opponent is the slot chosen by GetNextMatchLeagueIndex. GameManager.level is
        // that opponent's stars plus 1, so 2 stars gives level 3.
        GameManager.instance.p2Country = PlayerPrefs.GetInt("p" + GetNextMatchLeagueIndex().ToString() + "Country");
        GameManager.instance.level = 1 + PlayerPrefs.GetInt("p" + GetNextMatchLeagueIndex().ToString() + "Star");
        p2LeagueImage.sprite = Resources.Load(GameManager.instance.p2Country.ToString(), typeof(Sprite)) as Sprite;
        p2LeagueName.text = PlayerPrefs.GetString("p" + GetNextMatchLeagueIndex().ToString() + "Name");

        // Round 8 or higher means all seven rounds have been played. The match controls are
        // swapped for the replay button and the player's final rank.
        if (GameManager.instance.leagueRound >= 8)
        {
            replayLeagueButton.gameObject.SetActive(true);
            vsTxt.gameObject.SetActive(false);
            playButton.gameObject.SetActive(false);

            im3.gameObject.SetActive(false);
            im4.gameObject.SetActive(true);
            im5.gameObject.SetActive(true);
            imagePlayer2.transform.parent.gameObject.SetActive(false);
            matchesRemainingTxt.text = "League complete";
            imagePlayer1.transform.GetChild(0).gameObject.SetActive(false);
            imagePlayer1.transform.GetChild(1).gameObject.SetActive(true);
            rankLeagueTxt.gameObject.SetActive(true);
            for (int vp = 1; vp <= 8; vp++)
            {
                // Finds the player's row by the name text You, and the 1-based row number is the
                // final rank.
                if (string.Compare("You", listPlayerLeague[vp - 1].transform.GetChild(1).GetComponent<Text>().text) == 0)
                {
                    rankLeagueTxt.text = "Rank: " + vp.ToString() + " place";
                }
            }
        }

        for (int vp = 1; vp <= 8; vp++)
        {
            // Other rows get a nearly transparent white background, while the player's row keeps
            // its background and gets white text.
            if (string.Compare("You", listPlayerLeague[vp - 1].transform.GetChild(1).GetComponent<Text>().text) != 0)
            {
                listPlayerLeague[vp - 1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.01f);
            }
            else
            {
                listPlayerLeague[vp - 1].transform.GetChild(0).GetComponent<Text>().color = Color.white;
                listPlayerLeague[vp - 1].transform.GetChild(1).GetComponent<Text>().color = Color.white;
                listPlayerLeague[vp - 1].transform.GetChild(4).GetComponent<Text>().color = Color.white;
                listPlayerLeague[vp - 1].transform.GetChild(5).GetComponent<Text>().color = Color.white;

            }
        }
    }

    /// <summary>
    /// Unity calls this after a scene loads; it hides the loading screen if one exists.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (loadingmanager.instance != null) loadingmanager.instance.Deactive();
    }
    void Awake()
    {
        // Restarts the audio source if an AudioManager exists and is not playing. Awake runs
        // before Start, so instance is set before any Start code runs.
        if (AudioManager.instance != null && (!AudioManager.instance.SFX.isPlaying)) AudioManager.instance.SFX.Play();
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        instance = this;
    }
}
