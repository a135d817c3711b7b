/*
 * Builds the boot scene and the menu scene in code. The boot build creates the kept managers
 * (game, audio, fading, ads, loading), the ball prefab and twenty racket prefabs, and an
 * autoloadscene aimed at scene 1 with a duration of 2. The menu build lays out sliding panels and
 * fills mainmenucontroller's fields, some directly and some by reflection on field names. It reads
 * the level thresholds through GameManager.instance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using static Scene;

/// Scene 0 (boot): the kept singletons and the prefabs, then autoloadscene opens the menu.
public static class BootScene
{
    /// <summary>
    /// Ten titles, which LevelNames hands out in blocks of five levels.
    /// </summary>
    static readonly string[] titles = { "Rookie", "Amateur", "Club Player", "Semi-Pro", "Pro", "Expert", "Master", "Champion", "Legend", "Grand Master" };

    public static void Build()
    {
        var auto = Add<autoloadscene>("AutoLoad");
        auto.whichScene = 1;
        auto.duration = 2f;

        var gm = Add<GameManager>("GameManager");
        gm.tapjoy = false;
        // The score per level grows by 50: level 0 needs 100, level 1 needs 150, and level 99
        // needs 5050.
        gm.scorePerLevels = Enumerable.Range(0, 100).Select(i => 100 + 50 * i).ToArray();
        gm.ball = BallPrefab();
        // Twenty racket prefabs, racket0 to racket19; the index is used only in the name.
        gm.rackets = Enumerable.Range(0, 20).Select(RacketPrefab).ToArray();

        var audio = Add<AudioManager>("AudioManager");
        // Every public AudioClip field of AudioManager is loaded from Resources under its own
        // field name, so renaming a field changes which clip it gets.
        foreach (var f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip))) f.SetValue(audio, Clip(f.Name));
        // Four AudioSources share one object, and only SFX gets a clip here: the menu music,
        // looping.
        audio.SOUND = audio.gameObject.AddComponent<AudioSource>();
        audio.SOUND2 = audio.gameObject.AddComponent<AudioSource>();
        audio.SOUND3 = audio.gameObject.AddComponent<AudioSource>();
        audio.SFX = audio.gameObject.AddComponent<AudioSource>();
        audio.SFX.clip = Clip("menu music");
        audio.SFX.loop = true;
        // The sound button's listener does nothing here, and its Image is added after the Button.
        audio.button = Button("SoundButton", audio.transform, () => { });
        audio.button.gameObject.AddComponent<Image>();

        var fade = Add<Fading>("Fade");
        fade.fadeOutTexture = Resources.Load<Texture2D>("black");
        fade.fadeSpeed = 0.8f;
        fade.gameObject.AddComponent<dontdestroyonload>();

        Add<banner>("Banner");
        Add<admobcontroller>("AdMob");
        Add<unityads>("UnityAds");

        var loading = Add<loadingmanager>("LoadingCanvas");
        loading.loadingPanel = Text("Loading", loading.transform, "Loading...").gameObject;
    }

    static GameObject BallPrefab()
    {
        GameObject ball = Engine.MakePrefab(new GameObject("Ball"));
        ball.AddComponent<MyRigidBody>();
        ball.AddComponent<CurveMovement>();
        ball.AddComponent<OnCollisionScript>();
        ball.AddComponent<MeshRenderer>();
        ball.AddComponent<TrailRenderer>();
        // The ball's collider is a 0.04 cube, and the SpinMesh child below is itself a prefab
        // whose renderer starts disabled.
        ball.AddComponent<BoxCollider>().size = Vector3.one * 0.04f;
        Engine.MakePrefab(Obj("SpinMesh", ball.transform)).AddComponent<MeshRenderer>().enabled = false;
        return ball;
    }

    /// <summary>
    /// Each racket gets a NetworkIdentity so the lobby can register it as a spawn prefab, plus a
    /// Model child with an Animator.
    /// </summary>
    static GameObject RacketPrefab(int i)
    {
        GameObject racket = Engine.MakePrefab(new GameObject("racket" + i) { tag = "racket" });
        racket.AddComponent<UnityEngine.Networking.NetworkIdentity>();
        Engine.MakePrefab(Obj("Model", racket.transform)).AddComponent<Animator>();
        return racket;
    }

    /// Level names by profile level: five levels to each title.
    public static string[] LevelNames() => Enumerable.Range(0, 100).Select(i => titles[System.Math.Min(i / 5, titles.Length - 1)]).ToArray();
}

/// Scene 1: the menu, its panels under a Canvas at the screen's centre, each panel's first child a
/// back button.
public static class MenuScene
{
    public static void Build()
    {
        GameObject canvas = UI("Canvas", null);
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var press = Add<ButtonPress>("Buttons");
        var menu = Add<mainmenucontroller>("MenuController");

        // The main panel starts at position 1 and has no sliding back button. Its first child is
        // instead a Back button that opens the quit panel.
        GameObject mainPanel = Panel("MainMenu", canvas, 1, null);
        GameObject quitPanel = UI("QuitPanel", canvas.transform);
        Button("Back", mainPanel.transform, () => quitPanel.SetActive(true));
        Button("StayInGame", quitPanel.transform, () => quitPanel.SetActive(false));
        Text("Question", quitPanel.transform, "Quit the game?");
        Button("QuitApp", quitPanel.transform, press.QuitApp);
        // The quit panel starts hidden: Back on the main panel shows it, and StayInGame hides it
        // again.
        quitPanel.SetActive(false);
        press.menuPanel = mainPanel;
        press.chooseCountryOnLeaguePanel = Panel("ChooseCountry", canvas, 2, mainPanel);
        press.leaguePanel = Panel("League", canvas, 2, mainPanel);
        // The country panel's last button: the table is filled and slides in.
        Button("SortLeague", press.chooseCountryOnLeaguePanel.transform, () => { menu.SortLeague(); press.chooseCountryOnLeaguePanel.GetComponent<movingpanel>().MoveToRight(); press.leaguePanel.GetComponent<movingpanel>().MoveToCenter(); });
        GameObject tournament = Panel("Tournament", canvas, 2, mainPanel);
        GameObject store = Panel("Store", canvas, 2, mainPanel);
        // The store panel carries both the racket controller and the purchaser.
        store.AddComponent<racketcontroller>();
        store.AddComponent<CompleteProject.Purchaser>();
        menu.tournamentPanel = tournament;
        menu.mainMenuPanel = mainPanel;

        // The level names and the score thresholds both hold 100 entries, one per level.
        menu.levelNames = BootScene.LevelNames();
        menu.pointPerLevels = GameManager.instance.scorePerLevels;
        menu.stars = UI("Stars", mainPanel.transform);
        // Eight stars, Star0 to Star7, all hidden at start.
        for (int i = 0; i < 8; i++) Inactive(Image("Star" + i, menu.stars.transform, "star").gameObject);
        menu.myRacketImage = Image("MyRacket", mainPanel.transform);
        for (int i = 0; i < 20; i++) Image("Bar" + i, menu.myRacketImage.transform);
        menu.coinsTxt = Text("Coins", mainPanel.transform);
        menu.scoreTxt = Text("Score", mainPanel.transform);
        menu.levelText = Text("Level", mainPanel.transform);
        menu.pointLevelImage = Image("LevelBar", mainPanel.transform);
        menu.graTxt = Text("Graphics", mainPanel.transform);
        // These fields are set by reflection on their names, so each name must match a public
        // field of mainmenucontroller. Otherwise GetField returns null and the SetValue call
        // throws. Each icon also loads the sprite of the same name.
        foreach (string icon in new[] { "sO", "sOf", "mO", "mOf" })
            typeof(mainmenucontroller).GetField(icon).SetValue(menu, Image(icon, mainPanel.transform, icon).gameObject);
        GameObject stats = UI("Stats", mainPanel.transform);
        // The nine stat texts go under one Stats object and are bound by field name, like the
        // icons.
        foreach (string stat in new[] { "f1", "f2", "f3", "w1", "w2", "w3", "s1", "s2", "s3" })
            typeof(mainmenucontroller).GetField(stat).SetValue(menu, Text(stat, stats.transform));

        Transform league = press.leaguePanel.transform;
        // Eight league rows, Row1 to Row8, in this order.
        menu.listPlayerLeague = Enumerable.Range(1, 8).Select(i => LeagueRow(i, league)).ToArray();
        menu.matchesRemainingTxt = Text("Round", league);
        menu.imagePlayer1 = UI("Player1", league);
        Image("Flag", menu.imagePlayer1.transform);
        Inactive(Image("Cup", menu.imagePlayer1.transform, "cup").gameObject);
        // Flag was the first child added to Player1, so GetChild(0) is its Image. Adding a child
        // before it would change what this picks.
        menu.p1LeagueImage = menu.imagePlayer1.transform.GetChild(0).GetComponent<Image>();
        menu.p1LeagueName = Text("P1Name", league);
        GameObject opponent = UI("Opponent", league);
        menu.imagePlayer2 = UI("Player2", opponent.transform);
        menu.p2LeagueImage = Image("P2Flag", opponent.transform);
        menu.p2LeagueName = Text("P2Name", opponent.transform);
        menu.vsTxt = Text("Vs", league, "VS").gameObject;
        // Play enters the league match before loading scene 2. ReLeaguePress, hidden at start,
        // reloads scene 1 instead.
        menu.playButton = Button("Play", league, () => { press.EnterALeagueMatch(); press.LoadScene(2); }).gameObject;
        menu.replayLeagueButton = Inactive(Button("ReLeaguePress", league, () => { press.ReLeaguePress(); press.LoadScene(1); }).gameObject);
        menu.im3 = Image("im3", league).gameObject;
        menu.im4 = Inactive(Image("im4", league).gameObject);
        menu.im5 = Inactive(Image("im5", league).gameObject);
        menu.rankLeagueTxt = Inactive(Text("Rank", league).gameObject).GetComponent<Text>();
        menu.restorePurchasePanel = Inactive(UI("RestorePurchase", canvas.transform));
        Button("Close", menu.restorePurchasePanel.transform, () => menu.restorePurchasePanel.SetActive(false));
        Text("Question", menu.restorePurchasePanel.transform, "Restore your purchases?");
        Button("DoRestore", menu.restorePurchasePanel.transform, press.DoRestore);
        // Fill puts placeholders for any remaining fields under the main panel, after its explicit
        // children.
        Fill(menu, mainPanel.transform);
    }

    /// A panel with movingpanel; its first child is the back button that slides it out and brings
    /// the main menu back.
    static GameObject Panel(string name, GameObject canvas, int startPosition, GameObject mainPanel)
    {
        GameObject panel = UI(name, canvas.transform);
        var moving = panel.AddComponent<movingpanel>();
        moving.startPosition = startPosition;
        if (mainPanel != null)
            Button("Back", panel.transform, () => { moving.MoveToRight(); mainPanel.GetComponent<movingpanel>().MoveToCenter(); });
        return panel;
    }

    /// One league row: rank, name, stars, flag, wins, score, and the up/down markers.
    static GameObject LeagueRow(int i, Transform parent)
    {
        GameObject row = UI("Row" + i, parent);
        row.AddComponent<Image>();
        Text("Rank", row.transform);
        Text("Name", row.transform);
        GameObject stars = UI("Stars", row.transform);
        for (int s = 0; s < 5; s++) Inactive(Image("Star" + s, stars.transform, "star").gameObject);
        Image("Flag", row.transform);
        Text("Wins", row.transform);
        Text("Score", row.transform);
        GameObject markers = UI("Moves", row.transform);
        // Each count text is a child of its Up or Down image, so hiding the image also hides the
        // count.
        Text("Count", Inactive(Image("Up", markers.transform, "up").gameObject).transform);
        Text("Count", Inactive(Image("Down", markers.transform, "down").gameObject).transform);
        return row;
    }
}
