/*
 * Builds the match scene in code and wires it into SceneControllerOffline. It adds ray-cast planes
 * on fixed layers, two cameras looking at the table from opposite ends, the opponent's throwing
 * hand, the sample ball, the decorative groups, and a canvas whose child order matters. After the
 * named fields are set, Fill gives every still-unset public object field a placeholder. The
 * run-time objects are set to null last, so anything Fill put in them is dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using static Scene;

/// Scene 2: the match (normal, league, tournament, training, split screen and online). The table's
/// surface is at 0.76, its half-length 1.395 and half-width 0.817; the player is at the -z end.
public static class MatchScene
{
    public static void Build()
    {
        var sc = Add<SceneControllerOffline>("SceneController");
        var press = Add<ButtonPress>("Buttons");

        // Planes the scripts cast rays against: 8 the racket follows the finger, 10 swipes are
        // projected on, 9 and 14 aim at each end, 25 curve samples; then the floor and the basket.
        Box("RacketPlane", new Vector3(0, 0.92f, 0), new Vector3(20, 0.01f, 20), 8);
        Box("SwipePlane", new Vector3(0, 0.76f, 0), new Vector3(20, 0.01f, 20), 10);
        Box("AimPlane", new Vector3(0, 0, 1.2f), new Vector3(20, 10, 0.01f), 9);
        Box("AimPlane2", new Vector3(0, 0, -1.2f), new Vector3(20, 10, 0.01f), 14);
        Box("CurvePlane", new Vector3(0, 0.76f, 0), new Vector3(20, 0.01f, 20), 25);
        // The floor trigger is 2.6 high and centred at -1, so its top sits at 0.3, below the table
        // surface at 0.76.
        Box("Floor", new Vector3(0, -1, 0), new Vector3(40, 2.6f, 40), 0, true);
        // The basket trigger exists only in training, and its "basket" tag is what sets it apart
        // from the untagged floor trigger.
        if (GameManager.instance.training) Box("Basket", new Vector3(0, 0.9f, 1.1f), new Vector3(0.3f, 0.25f, 0.3f), 0, true, "basket");

        // Both cameras are placed relative to this origin at table-surface height, and each
        // SmoothCamera keeps its offset from it.
        Transform origin = Obj("CameraOrigin", null, new Vector3(0, 0.76f, 0)).transform;
        // Offset (0, 1.32, -3.12) puts the main camera at world (0, 2.08, -3.12), behind the
        // player's -z end. The mirrored offset with a 180 yaw puts Camera2 at the far end, facing
        // back.
        sc.camera = MakeCamera("MainCamera", origin, new Vector3(0, 1.32f, -3.12f), 0);
        sc.camera2 = MakeCamera("Camera2", origin, new Vector3(0, 1.32f, 3.12f), 180);
        sc.camera2.gameObject.AddComponent<InvertCamera>();
        sc.camera2.gameObject.SetActive(false);
        sc.viewCamera = Inactive(Obj("ViewCamera")).AddComponent<Camera>();

        GameObject theOne = Obj("TheOne", null, new Vector3(0, 0.9f, 1.8f));
        theOne.AddComponent<Animator>();
        sc.herHandThrow = Obj("Hand", theOne.transform, new Vector3(0.2f, 0.2f, -0.3f)).transform;

        sc.sampleBall = Obj("SampleBall", null, new Vector3(0, 1.5f, 0));
        sc.sampleBall.AddComponent<MeshRenderer>();
        sc.sampleBall.AddComponent<TrailRenderer>();
        sc.sampleBall.AddComponent<TweenTransforms>().target = Obj("SampleBallEnd", null, new Vector3(0, 1f, -1f)).transform;
        sc.par1 = Inactive(Obj("Fireworks"));
        sc.par2 = Inactive(Obj("Fireworks2"));
        sc.g1 = Obj("Crowd"); sc.g2 = Obj("Lights"); sc.g3 = Obj("Banners"); sc.g4 = Obj("Plants"); sc.g5 = Obj("Floor tiles");
        // The array follows this order: index 0 start, 1 change serve, 2 you win, 3 you lose.
        sc.statusImg = new[] { Sprite("start"), Sprite("change serve"), Sprite("you win"), Sprite("you lose") };

        // The Canvas children that the code reaches by index: 0 training, 1 split screen, 5 online,
        // 18 the win banner.
        GameObject canvas = UI("Canvas", null);
        Transform c = canvas.transform;
        // The creation order below fixes the sibling indices: TrainingHud 0, SplitHud 1, OnlineHud
        // 5, WinBanner 18. Adding or removing any child above WinBanner shifts those indices.
        Inactive(UI("TrainingHud", c));
        GameObject split = Inactive(UI("SplitHud", c));
        GameObject board = UI("Scoreboard", c);
        GameObject info = UI("Info", c);
        sc.pause = UI("Pause", c);
        Inactive(UI("OnlineHud", c));
        sc.pausePanel = Inactive(UI("PausePanel", c));
        sc.pausePanel2 = Inactive(UI("PausePanel2", c));
        sc.noticePanel = Inactive(UI("NoticePanel", c));
        sc.votePanel = Inactive(UI("VotePanel", c));
        sc.levelingUpPanel = Inactive(UI("LevelingUpPanel", c));
        sc.pause2 = Inactive(UI("Pause2", c));
        GameObject swipe = UI("SwipeInfo", c);
        GameObject shots = UI("Shots", c);
        GameObject shots2 = UI("Shots2", c);
        GameObject saying = UI("Saying", c);
        sc.testImage = Image("TestImage", c);
        sc.T1 = Inactive(UI("T1", c));
        Inactive(UI("WinBanner", c));
        sc.T2 = Inactive(UI("T2", c));

        sc.p1Scoretxt = Text("P1Score", board.transform, "0");
        sc.cpuScoreTxt = Text("CpuScore", board.transform, "0");
        sc.p1CountryFlag = Image("P1Flag", UI("P1FlagFrame", board.transform).transform);
        sc.p2CountryFlag = Image("P2Flag", UI("P2FlagFrame", board.transform).transform);
        sc.p1 = Text("P1", split.transform, "0");
        sc.p2 = Text("P2", split.transform, "0");
        // Inactive takes the GameObject, so the Image is fetched back from it. Both status images
        // start hidden and get a TweenSequence.
        sc.img1 = Inactive(Image("Status1", split.transform).gameObject).GetComponent<Image>();
        sc.img2 = Inactive(Image("Status2", split.transform).gameObject).GetComponent<Image>();
        sc.img1.gameObject.AddComponent<TweenSequence>();
        sc.img2.gameObject.AddComponent<TweenSequence>();
        sc.infoTxt = Text("InfoText", info.transform);
        sc.infoTxt2 = Text("InfoText2", info.transform);
        sc.infoImg = Inactive(Image("StatusImage", info.transform).gameObject).GetComponent<Image>();
        sc.infoImg.gameObject.AddComponent<TweenSequence>();
        sc.fPS = Text("SwipeKind", swipe.transform);
        sc.distanceTxt = Text("Distance", swipe.transform);
        sc.angleTxt = Text("Angle", swipe.transform);
        // Shots and Shots2 hold three icons with the same names, so they can only be told apart by
        // their parent.
        sc.smash = Inactive(Image("Smash", shots.transform, "smash").gameObject).GetComponent<Image>();
        sc.spin = Inactive(Image("Spin", shots.transform, "spin").gameObject).GetComponent<Image>();
        sc.super = Inactive(Image("Super", shots.transform, "super").gameObject).GetComponent<Image>();
        sc.smash1 = Inactive(Image("Smash", shots2.transform, "smash").gameObject).GetComponent<Image>();
        sc.spin1 = Inactive(Image("Spin", shots2.transform, "spin").gameObject).GetComponent<Image>();
        sc.super1 = Inactive(Image("Super", shots2.transform, "super").gameObject).GetComponent<Image>();
        sc.coinsUpTxt = Text("CoinsUp", sc.levelingUpPanel.transform);
        sc.scoreUpTxt = Text("ScoreUp", sc.levelingUpPanel.transform);
        sc.imageScoreUp = Image("LevelBar", sc.levelingUpPanel.transform);
        var say = Add<sayingcontroller>("Sayings");
        // The saying text starts hidden under the Saying canvas child, while its controller sits
        // on a separate root object.
        say.sayingTxt = Inactive(Text("Saying", saying.transform).gameObject).GetComponent<Text>();

        // Buttons that do more than one thing, as a scene's onClick lists do.
        Button("PauseGame", sc.pause.transform, () => { sc.pausePanel.SetActive(true); press.timeScale0(); sc.PauseGame(); });
        GameObject pauseButtons = UI("Buttons", sc.pausePanel.transform);
        Button("Restart", pauseButtons.transform, () => press.Restart(2));
        // Resume only hides the panel and restores the time scale; unlike pausing, it makes no
        // call into the controller.
        Button("Resume", pauseButtons.transform, () => { sc.pausePanel.SetActive(false); press.timeScale1(); });
        Button("Menu", pauseButtons.transform, () => sc.GoesToMenu(0));
        Button("Resume2", sc.pausePanel2.transform, () => { sc.pausePanel2.SetActive(false); press.timeScale1(); });
        Text("Notice", sc.noticePanel.transform, "Leaving counts as a loss. Leave?");
        Text("Rate", sc.votePanel.transform, "Enjoying the game? Rate it!");
        // Fill runs after every explicit assignment, so it only touches fields that are still
        // empty. Its GameObject and UI-component placeholders are appended after T2, so the
        // indexed canvas children keep their positions.
        Fill(sc, c);
        // Filled at run time: the ball, the rackets and their online copies.
        sc.ball = sc.racket = sc.cpu = sc.r1 = sc.r2 = null;
    }

    /// <summary>
    /// Tilts the camera down by atan(y / |z|). For 1.32 over 3.12 that is about 22.9 degrees, the
    /// same at both ends because z is taken as absolute.
    /// </summary>
    static Camera MakeCamera(string name, Transform origin, Vector3 offset, float yaw)
    {
        GameObject go = Obj(name, null, origin.position + offset);
        go.transform.rotation = Quaternion.Euler(Mathf.Atan2(offset.y, Mathf.Abs(offset.z)) * Mathf.Rad2Deg, yaw, 0);
        var cam = go.AddComponent<Camera>();
        var smooth = go.AddComponent<SmoothCamera>();
        smooth.originObject = origin;
        smooth.offset = offset;
        // Each camera gets its own training-fail view at (0, 1.6, 2.8), turned 180 to face -z. The
        // second view field points to that same transform.
        smooth.traning_fail_view = Obj(name + "TrainingView", null, new Vector3(0, 1.6f, 2.8f)).transform;
        smooth.traning_fail_view.rotation = Quaternion.Euler(20, 180, 0);
        smooth.traning_fail_view2 = smooth.traning_fail_view;
        return cam;
    }
}
