/*
 * Plays the training mode and the split-screen match through simulated touches and frame steps,
 * and checks how a swipe path is classed as a curve. Touch formats coordinates with the invariant
 * culture, so decimals always use a point in the command text. Throws counts the "[sound] hit" log
 * lines as the number of balls thrown. MatchTests supplies the Open and Until helpers that boot a
 * mode and wait on a condition.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

[Collection("engine")]
public class TrainingSplitTests
{
    static void Touch(float x, float y) => Host.Execute(System.FormattableString.Invariant($"touch {x} {y}"));

    static int Throws() => Debug.Lines.Count(l => l == "[sound] hit");

    [Fact]
    public void TrainingThrowsEveryTwoSecondsUntilTheBasketIsHit()
    {
        var sc = MatchTests.Open("tap Training");
        int returns = 0;
        // 21 seconds at 60 frames per second is 1260 frames, so a throw every two seconds gives
        // the ten or more hits checked below.
        for (int i = 0; i < 60 * 21; i++)
        {
            bool before = sc.target.z > 0;
            // Each frame the touch follows the ball, mapping its x to screen pixels as 960 + x *
            // 550 at height 250.
            if (sc.ball != null) Touch(960 + sc.ball.transform.position.x * 550, 250);
            Engine.Frame(1 / 60f);
            // A return counts when the target's z crosses from 0 or below to above 0 during one
            // frame.
            if (!before && sc.target.z > 0) returns++;
        }
        Assert.True(Throws() >= 10, Throws() + " throws");
        Assert.True(returns >= 2, returns + " returns");

        // Moving the ball onto the basket ends training. After that, five more seconds must add no
        // throw.
        sc.ball.transform.position = GameObject.Find("Basket").transform.position;
        Engine.Run(0.1f);
        Assert.True(sc.stop2);
        Assert.Equal("fall", GameObject.Find("TheOne").GetComponent<Animator>().state);
        Assert.True(sayingcontroller.instance.sayingTxt.gameObject.activeSelf);
        int thrown = Throws();
        Engine.Run(5);
        Assert.Equal(thrown, Throws());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void SplitScreenGivesEachPlayerHalfTheScreen()
    {
        var sc = MatchTests.Open("tap SplitScreen");
        // Split screen runs in portrait at 1080 wide. camera2 covers the upper half of the
        // viewport, from 0.5 to 1.
        Assert.Equal(1080, Screen.width);
        Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), sc.camera2.rect);

        // Player one serves from the lower half, player two returns from the upper half.
        Host.Execute("touch 540 100");
        Host.Execute("wait 0.3");
        Host.Execute("swipe 540 100 540 450 0.2");
        Assert.True(sc.cpuTurn);
        Host.Execute("touch 540 1700");
        MatchTests.Until(() => !sc.cpuTurn || sc.collided, 3);
        Assert.False(sc.cpuTurn);
        Assert.True(sc.target.z < 0);
        Host.Execute("release");
        MatchTests.Until(() => sc.cpuScore == 1, 5);

        // Player two serves with a downward swipe in the upper half.
        MatchTests.Until(() => sc.didPrepareNewPoint && !sc.collided, 5);
        sc.p1Serve = false;
        Host.Execute("touch 540 1820");
        Host.Execute("wait 0.3");
        Host.Execute("swipe 540 1820 540 1400 0.2");
        Assert.Equal(2, sc.nrServe);
        Assert.False(sc.cpuTurn);
        Assert.True(sc.target.z < 0);

        // Setting cpuScore to 10 lets the rally under way end the match. The game then returns to
        // scene 1 and restores landscape.
        sc.cpuScore = 10;
        Host.Execute("release");
        MatchTests.Until(() => Engine.ActiveScene == 1, 25);
        Assert.Equal(1, Engine.ActiveScene);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AZigzagSwipeIsACurveAndAStraightOneIsNot()
    {
        var sc = MatchTests.Open("tap EnterANormalMatch");
        MatchTests.Until(() => sc.didPrepareNewPoint, 5);
        // Sixty-one samples 0.02 s apart make a straight line from x 500 to 900 at height 250.
        for (int i = 0; i <= 60; i++)
        {
            Touch(500 + 400 * i / 60f, 250);
            Engine.Frame(0.02f);
        }
        Assert.False(sc.CurveDetect());

        // Three legs run right, left and right again. Each leg is 21 samples and rises 80 pixels
        // at its middle along a half sine, so the path zigzags.
        for (int leg = 0; leg < 3; leg++)
            for (int i = 0; i <= 20; i++)
            {
                float t = i / 20f, x = leg % 2 == 0 ? 500 + 400 * t : 900 - 400 * t;
                Touch(x, 250 + 80 * Mathf.Sin(t * Mathf.PI));
                Engine.Frame(0.02f);
            }
        Assert.True(sc.CurveDetect());
    }
}
