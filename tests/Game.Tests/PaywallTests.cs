// Issue 7: the paywall and in-app purchases in the menu scene; the store stand-in answers every purchase unpaid.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class PaywallTests : GameTest
{
    static string Text(string name)
    {
        // Find throws on a missing object, so a missing label fails the test.
        return Find(name).GetComponent<Text>().text;
    }

    // The chapter buttons (built hidden on the parents' screen) whose lock icon shows.
    static string Locked()
    {
        // Inactive buttons are included; the result is "" when no lock shows.
        return string.Join(",", MenuManager.Instance.chapterButtons.GetComponentsInChildren<ChapterContent>(true)
            .Where(c => c.transform.Find("Lock").gameObject.activeSelf).Select(c => c.name.Replace("_Button", "")));
    }

    static string Cards()
    {
        // Only active cards count, in hierarchy order.
        return string.Join(",", Find("Packages").GetComponentsInChildren<Package_Appearance>().Select(c => c.transform.Find("PackageTitle").GetComponent<Text>().text));
    }

    static void OpenPaywall()
    {
        // Waiting 2 seconds gives the play screen time to appear before UnlockButton is clicked.
        Type("click PlayButton", "wait 2", "click UnlockButton", "wait 1");
    }

    [Fact]
    public void UnlockButtonOpensThePaywallAndEscapeOrExitClosesIt()
    {
        StartMenu();
        OpenPaywall();
        PaywallManager paywall = PaywallManager.Instance;
        Assert.True(paywall.Visible);
        // Each opening adds one to this stored count: 1 now, and 2 after the second opening below.
        Assert.Equal(1, PlayerPrefs.GetInt("Paywall_Total_Clicks"));
        Assert.Equal("Full Version", Text("PaywallTitleText"));
        Assert.Equal("Unlocks every chapter: forms, colours, numbers and rebuild.", Text("PaywallDescriptionText"));
        Assert.Equal("Buy 4,99 €", Text("PaywallBuyLabel"));
        Assert.Equal("Logic Pack,Rebuild Pack", Cards());
        // The exit button starts shrunk to nothing and is grown after the 2-second wait.
        Assert.True(Find("PaywallExitButton").transform.localScale.x < 0.01f);
        // Show refuses while the paywall is already visible.
        Assert.False(paywall.Show(PuzzlePurchases.fullversionSale, default(PaywallViewSetup.ViewSetupVO)));

        Type("wait 2", "key Escape", "wait 1");
        Assert.True(Find("PaywallExitButton").transform.localScale.x > 0.99f);
        Assert.False(paywall.Visible);
        // The 3-second wait lets the exit button appear before it is clicked.
        Type("click UnlockButton", "wait 3", "click PaywallExitButton", "wait 1");
        Assert.False(paywall.Visible);
        Assert.Equal(2, PlayerPrefs.GetInt("Paywall_Total_Clicks"));
        Assert.True(Find("LevelLock").activeSelf);
        // A locked level opens the paywall too.
        Type("click LevelButton", "wait 1");
        Assert.True(paywall.Visible);
    }

    [Fact]
    public void BundleViewComparesTheFullVersionWithBothPacks()
    {
        StartMenu();
        Assert.Equal("Full Version", Text("MainPackageTitle"));
        Assert.Equal("4,99 €", Text("ValidPrice"));
        // This is both packs' sum: 4.99 / 6.48 ≈ 0.7701, so 22.99 rounds up to 23.
        Assert.Equal("6,48 €", Text("InvalidPrice"));
        // ceil((1 - 4.99 / 6.48) * 100)
        Assert.Equal("Get both packs and save <b>23%</b>", Text("SaleDescription"));
    }

    [Fact]
    public void PurchasesAnswerUnpaidAndRestoreRestoresNothing()
    {
        StartMenu();
        OpenPaywall();
        Type("click PaywallBuyButton", "wait 0.5");
        PaywallManager paywall = PaywallManager.Instance;
        // The full-version purchase is declined and the offer tracker records that result.
        Assert.Equal("PaymentDeclined", paywall.OfferTracker.SalePurchaseResult);

        bool loadingWhileWaiting = false;
        // This checks, at the moment the failure arrives, that the loading screen is still up.
        IAPController.Instance.Manager.OnPurchaseHasFailed += (p, r) => loadingWhileWaiting = Find("IAPLoadingScreen") != null;
        Type("click PackageBuyButton", "wait 0.5", "click PaywallRestoreButton", "wait 0.5");
        Assert.True(loadingWhileWaiting);
        Assert.Null(Find("IAPLoadingScreen"));
        Assert.True(Logged("purchase of de.ralrenix.puzzle.logic declined"));
        // Buying a pack leaves the full version selected.
        Assert.Same(PuzzlePurchases.fullversionSale, paywall.SelectedSale);
        Assert.True(Logged("Restore finished: True"));
        Assert.True(paywall.Visible);
        Assert.False(IAPController.Instance.IsFullVersionPurchased() || IAPController.Instance.OnePackagePurchased());
        // The restore finishes but finds nothing, so all four second chapters stay locked.
        Assert.Equal("Forms_2,Colors_2,Numbers_2,Rebuild_2", Locked());
    }

    // Owned products (marked before the store starts) unlock their chapters; the paywall offers the packs not owned
    // and refuses to open for an owned full version.
    [Theory]
    [InlineData("", "Forms_2,Colors_2,Numbers_2,Rebuild_2", "Logic Pack,Rebuild Pack")]
    [InlineData("full", "", null)]
    [InlineData("logic", "Rebuild_2", "Rebuild Pack")]
    [InlineData("recreation", "Forms_2,Colors_2,Numbers_2", "Logic Pack")]
    [InlineData("logic recreation", "", "")]
    public void OwnedProductsUnlockTheirChapters(string owned, string locked, string cards)
    {
        // An empty string marks nothing, and "logic recreation" marks two products.
        foreach (string id in owned.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
        {
            StoreStandIn.MarkOwnedForTest("de.ralrenix.puzzle." + id);
        }
        StartMenu();
        Type("click PlayButton", "wait 2");
        IAPController iap = IAPController.Instance;
        Assert.Equal(owned == "full", iap.IsFullVersionPurchased());
        Assert.Equal(owned.Contains("logic"), iap.IsLogicVersionPurchased());
        Assert.Equal(owned.Contains("recreation"), iap.IsRecreationVersionPurchased());
        Assert.Equal(owned.Contains("logic") || owned.Contains("recreation"), iap.OnePackagePurchased());
        Assert.Equal(locked, Locked());
        // The unlock button is shown unless the full version is owned.
        Assert.Equal(owned != "full", Find("UnlockButton") != null);

        // Show opens whenever the full version is not owned, even with every pack owned and no
        // cards; when Show is refused, the card comparison compares the list with itself.
        Assert.Equal(cards != null, PaywallManager.Instance.Show(PuzzlePurchases.fullversionSale, default(PaywallViewSetup.ViewSetupVO)));
        Host.Run(0.5f);
        Assert.Equal(cards ?? Cards(), Cards());
    }

    // A second store controller (a scene's copy) goes without starting the store again.
    [Fact]
    public void ASecondStoreControllerDoesNotStartTheStoreAgain()
    {
        // The first access creates a controller and starts the store.
        _ = IAPController.Instance;
        Host.Run(0.5f);
        new GameObject("IAPController").AddComponent<IAPController>();
        Host.Run(0.5f);
        // The store starts once, and the first controller stays initialised.
        Assert.Single(Log, line => line.Contains("Store: initialising"));
        Assert.True(IAPController.Instance.IsInitialized());
    }

    [Fact]
    public void AnUnpaidNextChapterReturnsToThePlayScreenWithThePaywall()
    {
        StartMenu();
        // A finished chapter asks for the next one; Forms_2 is in the full version only.
        LevelManager.Instance.AutoLoadNextChapter("Forms_1");
        Host.Run(2f);
        // The paywall is back on the play screen and counts as an opening.
        Assert.True(PaywallManager.Instance.Visible);
        Assert.NotNull(Find("UnlockButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("Paywall_Total_Clicks"));
    }

    [Fact]
    public void FourCornersUnlockTheFullVersionForThisRunOnly()
    {
        StartMenu();
        // Three corners, then a 5-second pause before the fourth, do not unlock.
        Type("touch 10 1070", "touch 1910 1070", "touch 1910 10", "wait 5", "touch 10 10");
        Assert.False(IAPController.Instance.IsFullVersionPurchased());

        OpenPaywall();
        // The same four corners in one go on the open paywall unlock the full version.
        Type("touch 10 1070", "touch 1910 1070", "touch 1910 10", "touch 10 10", "wait 1");
        Assert.True(IAPController.Instance.IsFullVersionPurchased());
        Assert.True(Logged("sound: Success"));
        Assert.False(PaywallManager.Instance.Visible);
        Assert.Null(Find("UnlockButton"));
        Assert.Equal("", Locked());

        Assert.Empty(Host.Exceptions);
        PlayerPrefs.Save();
        // Even with saved preferences, a reset host and a new menu must not keep the unlock.
        Host.Reset();
        HostSetup.RegisterAll();
        StartMenu();
        Assert.False(IAPController.Instance.IsFullVersionPurchased());
    }

    [Fact]
    public void PaywallShowsThePlainBackgroundAndLeavesTheBlurOff()
    {
        StartMenu();
        OpenPaywall();
        Assert.Null(Find("PaywallBlurBackground"));
        Assert.NotNull(Find("PaywallBackground"));
        // The blur effect exists but stays disabled; only the plain background is shown.
        Assert.False(Object.FindObjectOfType<BlurOptimized>().enabled);
        Assert.NotNull(Find("PaywallBuyButton").GetComponent<WK_InAppButton>());
    }
}
