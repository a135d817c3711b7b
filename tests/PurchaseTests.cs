/*
 * Checks the in-app purchase flow against StoreStandIn, which declines every purchase unless the
 * next one is marked to complete. Three declined purchases change nothing. Completed ones add
 * 1,000,000 coins, raise the profile to level 9, and let the buy-all remove the banner and quit
 * ads and set racket kind 2. Restore then clears the buy-all keys and brings the ads back while
 * coins stay.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.Purchasing;
using Xunit;

[Collection("engine")]
public class PurchaseTests
{
    /// The ad lines a match quit prints (QuitWhenVote asks both ad classes).
    static string[] AdsOnQuit()
    {
        // Counting the log first makes the helper return only the lines the two ad calls add.
        int from = Debug.Lines.Count;
        admobcontroller.instance.RequestInterstitial();
        unityads.instance.Show();
        return Debug.Lines.Skip(from).ToArray();
    }

    [Fact]
    public void PurchasesPayOnlyWhenTheTestSaysSoAndRestoreUndoesTheBuyAll()
    {
        StoreStandIn.Reset();
        string prefs = Path.GetTempFileName();
        Host.Paced = false;
        Debug.Echo = false;
        Debug.ClearLines();
        Host.Boot(prefs);
        Engine.Run(3);
        var game = GameManager.instance;
        var menu = mainmenucontroller.instance;

        foreach (string product in new[] { "coin2", "level3", "buyall2" })
        {
            Host.Execute("tap Purchase " + product);
            // Each declined product must log its own failure line with PaymentDeclined as the
            // reason.
            Assert.Contains("OnPurchaseFailed: FAIL. Product: '" + product + "', PurchaseFailureReason: PaymentDeclined", Debug.Lines);
        }
        Assert.Equal(0, game.coins);
        Assert.Equal("0", menu.coinsTxt.text);
        Assert.Equal(1, game.profileLevel);
        Assert.Equal(0, PlayerPrefs.GetInt("BUYALL"));
        Assert.True(banner.instance.bannerView.IsShown);
        Assert.Equal(new[] { "[ad] interstitial shown", "[ad] video ad shown" }, AdsOnQuit());

        // The completion flag is set before each purchase, since each one covers only the next
        // purchase.
        StoreStandIn.CompleteNextPurchaseForTest();
        Host.Execute("tap Purchase coin2");
        Assert.Equal(1000000, game.coins);
        Assert.Equal("1,000,000", menu.coinsTxt.text);
        StoreStandIn.CompleteNextPurchaseForTest();
        Host.Execute("tap Purchase level3");
        Assert.Equal(9, game.profileLevel);
        Assert.StartsWith("Level 9 ", menu.levelText.text);

        StoreStandIn.CompleteNextPurchaseForTest();
        Host.Execute("tap Purchase buyall2");
        Assert.Equal(1, PlayerPrefs.GetInt("BUYALL"));
        Assert.Equal(1, PlayerPrefs.GetInt("ads"));
        Assert.Equal(2, racketcontroller.instance.kind);
        Assert.False(banner.instance.bannerView.IsShown);
        Assert.Empty(AdsOnQuit());

        // b5 and t5 are set by hand to show that restore clears them along with BUYALL and ads.
        PlayerPrefs.SetInt("b5", 1);
        PlayerPrefs.SetInt("t5", 1);
        Host.Execute("tap RestorePurchase");
        Host.Execute("tap DoRestore");
        foreach (string key in new[] { "BUYALL", "b5", "t5", "ads" })
            Assert.Equal(0, PlayerPrefs.GetInt(key));
        Assert.Equal(0, racketcontroller.instance.kind);
        Assert.True(banner.instance.bannerView.IsShown);
        Assert.Equal(2, AdsOnQuit().Length);
        // Restore leaves the bought coins in place.
        Assert.Equal(1000000, game.coins);
        Assert.Equal(0, Debug.ErrorCount);
        File.Delete(prefs);
    }
}
