/*
 * xUnit tests that drive the store scene the example builds, frame by frame, and check what the
 * player sees, hears and keeps in PlayerPrefs. Each test's constructor sends console output to its
 * own log, wipes the prefs in memory, and restarts with one frame played, so Awake and Start have
 * run before the test body. Restart resets the engine, clears IAPManager's static fields and
 * rebuilds the scene over whatever prefs the test has set, which is how a test models a second
 * launch. Parallel runs are off because every test shares the engine's static lists, the console
 * and PlayerPrefs.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using FennoTor.ZigZag;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects everything written to the console, including Debug.Log, which the stub sends there;
    /// the purchase tests search it for messages.
    /// </summary>
    readonly StringWriter log = new();
    CharacterSelection store;

    public GameTests()
    {
        System.Console.SetOut(log);
        // DeleteAll only empties the prefs in memory, so a PlayerPrefs.txt on disk is not read
        // back for the rest of the run.
        PlayerPrefs.DeleteAll();
        Restart();
    }

    // A new start of the program, on the scene the example builds, over the PlayerPrefs kept so far.
    void Restart(string[] characters = null, int frames = 1)
    {
        // Nulls every non-public static field of IAPManager, so nothing it held from the previous
        // start carries over.
        foreach (FieldInfo field in typeof(IAPManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) field.SetValue(null, null);
        Engine.Reset();
        store = Program.BuildScene(characters);
        // frames: 0 leaves Awake and Start unrun, which the purchase test uses to call IAPManager
        // before it has initialised.
        Program.Play(frames);
    }

    static string Scene => SceneManager.GetActiveScene().name;

    void AssertShows(string name, string cost, bool owned)
    {
        // Owned means Play is shown and Buy hidden; comparing one tuple makes a failure print all
        // four values.
        Assert.Equal((name, cost, owned, !owned),
            (store.characterNameText.text, store.characterCostText.text, store.playButton.activeSelf, store.buyButton.activeSelf));
    }

    [Fact]
    public void BrowsingShowsTheNextCharacterWithItsCostAndWrapsAtBothEnds()
    {
        // Twelve characters with Chick first; the asserted costs put C1 at 50 and C11 at 500.
        Restart(Enumerable.Range(0, 12).Select(i => i == 0 ? "Chick" : "C" + i).ToArray());
        store.RightButton();
        Program.Play(1);
        // One button sound at volume scale 1 for the browse.
        Assert.Equal(new[] { "Buttons 1" }, AudioSource.played);
        // Only the selected character's child, index 1, is active.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => i == 1), store.characterList.Select(c => c.activeSelf));
        AssertShows("C1", "50", false);
        // From index 1, two lefts go to 0 and then wrap to 11; the right that follows wraps from
        // 11 back to 0.
        store.LeftButton();
        store.LeftButton();
        Program.Play(1);
        AssertShows("C11", "500", false);
        store.RightButton();
        Program.Play(1);
        AssertShows("Chick", "0", true);
    }

    [Fact]
    public void BuyingSpendsCoinsOnlyWhenThereAreEnoughAndStaysOwnedAfterARestart()
    {
        // With 70 coins, Pig at 50 leaves 20, which is too few for Cow at 100.
        PlayerPrefs.SetInt("Currency", 70);
        Restart();
        store.RightButton();
        Program.Play(1);
        store.BuyCharacterButton();
        // The purchase is saved under the character's index key, and the coin text changes with
        // the count.
        Assert.Equal((20, "20", 1), (PlayerPrefs.GetInt("Currency"), UIManager.instance.currencyText.text, PlayerPrefs.GetInt("Character Bought Index_1")));
        AssertShows("Pig", "50", true);
        store.RightButton();
        Program.Play(1);
        store.BuyCharacterButton();
        Assert.Equal((20, false), (UIManager.instance.currency, PlayerPrefs.HasKey("Character Bought Index_2")));
        AssertShows("Cow", "100", false);

        // The restart reads the same prefs, so Pig is still owned, while the store opens on Chick
        // because buying did not choose it.
        Restart();
        AssertShows("Chick", "0", true);
        store.RightButton();
        Program.Play(1);
        AssertShows("Pig", "50", true);
    }

    [Fact]
    public void PlayFadesToTheGameAndTheNextStartShowsTheChoiceWhichBackKeeps()
    {
        var fadeImage = GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>();
        store.RightButton();
        store.PlayCharacterButton();
        // After 15 frames, a quarter second, the test expects the fade about half dark and still
        // in Store; by 35 frames the scene is playScene.
        Program.Play(15);
        Assert.InRange(fadeImage.color.a, 0.4f, 0.6f);
        Assert.Equal("Store", Scene);
        Program.Play(20);
        Assert.Equal("playScene", Scene);

        // The chosen Pig was kept in prefs, so the next start opens on it.
        Restart();
        Assert.Equal("Pig", store.characterNameText.text);
        // Left moves to Chick, yet Back still leads to playScene, and Character Index stays 1, the
        // chosen character, not the one browsed to.
        store.LeftButton();
        store.BackButton();
        Program.Play(35);
        Assert.Equal("playScene", Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("Character Index"));
    }

    [Fact]
    public void DraggingTurnsTheCharactersUnlessOverUI()
    {
        // The touch stays set for both frames. The first turns by -2 × 200 × 1/60 ≈ -6.667
        // degrees, and the second, over UI, adds nothing.
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved } };
        Input.axes["Mouse X"] = 2;
        Program.Play(1);
        EventSystem.pointerOverUI = true;
        Program.Play(1);
        Assert.Equal(-2 / 60f * 200, store.transform.eulerAngles.y, 3);
    }

    /// <summary>
    /// Sound 1 means off: volume 0 and both tracks muted. Lights 0 stops only the crickets, while
    /// the farm music plays.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 1, true, true)]
    [InlineData(0, 0, 1, true, false)]
    [InlineData(1, 1, 0, false, false)]
    public void SoundAndLightsSetTheMusicAtStart(int sound, int lights, int volume, bool farm, bool crickets)
    {
        PlayerPrefs.SetInt("Sound", sound);
        PlayerPrefs.SetInt("Lights", lights);
        Restart();
        Assert.Equal(volume, AudioManager.instance.masterVolume);
        foreach (var (child, on) in new[] { ("On The Farm", farm), ("Night Crickets", crickets) })
        {
            var source = AudioManager.instance.transform.FindChild(child).GetComponent<AudioSource>();
            Assert.Equal((on, !on), (source.isPlaying, source.mute));
        }
    }

    [Fact]
    public void SoundsPlayByNameUnlessSoundIsOffOrTheNameIsUnknown()
    {
        var at = new Vector3(1, 2, 3);
        // With Sound at 0, Play2DSound plays at scale 1 and PlaySound at the given point. The
        // unknown name Moo plays nothing, and once Sound is 1 nothing more plays.
        AudioManager.instance.Play2DSound("Buttons");
        AudioManager.instance.PlaySound("Buttons", at);
        AudioManager.instance.PlaySound("Moo", at);
        PlayerPrefs.SetInt("Sound", 1);
        AudioManager.instance.Play2DSound("Buttons");
        Assert.Equal(new[] { "Buttons 1", "Buttons at " + at }, AudioSource.played);
    }

    [Fact]
    public void OneAudioManagerIsKeptAndTheListenerFollowsThePlayer()
    {
        var first = AudioManager.instance;
        SceneManager.LoadScene("playScene");
        var second = new GameObject("AudioManager").AddComponent<AudioManager>();
        var listener = new GameObject("Main Camera").AddComponent<AudioListener>().transform;
        var player = new GameObject("Player").AddComponent<PlayerController>().transform;
        player.position = new Vector3(4, 0, 2);
        Program.Play(1);
        // The second AudioManager is expected destroyed, which the stub's == reports as null. The
        // first, kept across the load, survives and stays the instance.
        Assert.True(first != null && second == null);
        Assert.Same(first, AudioManager.instance);
        Assert.Equal(player.position, listener.position);
    }

    [Fact]
    public void FadeClearsAtStartThenFaderDarkensAndClears()
    {
        var image = GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>();
        // The fade image starts nearly opaque and is disabled once it has cleared within 35
        // frames.
        Assert.True(image.color.a > 0.9f);
        Program.Play(35);
        Assert.False(image.enabled);
        // The test expects Fader(true, 1) half dark after 30 frames, and Fader(false, 1) cleared
        // and disabled within 65.
        Fade.Instance.Fader(true, 1);
        Program.Play(30);
        Assert.True(image.enabled);
        Assert.InRange(image.color.a, 0.4f, 0.6f);
        Fade.Instance.Fader(false, 1);
        Program.Play(65);
        Assert.False(image.enabled);
    }

    [Fact]
    public void FadeManagerClearsAtStartAndFadeOutDarkensToBlack()
    {
        var image = FadeManager.instance.fadeImage;
        Assert.True(image.color.a > 0.9f);
        Program.Play(65);
        Assert.False(image.enabled);
        FadeManager.instance.FadeOut();
        Program.Play(65);
        Assert.True(image.enabled);
        // Fading out is expected to end at exactly opaque black.
        Assert.Equal(Color.black, image.color);
    }

    [Fact]
    public void PickUpSpinsFiveDegreesAFrame()
    {
        Program.Play(2);
        Assert.Equal(15, Object.FindObjectOfType<PickUp>().transform.eulerAngles.y);
    }

    [Fact]
    public void PurchasesFailBeforeInitialisationAndUnpaidOrUnknownOnesRecordNothing()
    {
        // No frame has run yet, so the first purchase and restore calls meet an uninitialised
        // manager.
        Restart(frames: 0);
        var iap = Object.FindObjectOfType<IAPManager>();
        iap.BuyNoAds();
        iap.RestorePurchases();
        // After one frame it has initialised against the stub store. With Approve false the store
        // declines the purchase, and on the Linux platform that Reset sets, restore is refused.
        Program.Play(1);
        iap.BuyNoAds();
        iap.RestorePurchases();
        // A product id the manager does not know is reported and records nothing.
        iap.ProcessPurchase(new PurchaseEventArgs(new Product("gold")));
        Assert.False(PlayerPrefs.HasKey("No Ads"));
        foreach (string line in new[] { "BuyProductID FAIL. Not initialized.", "RestorePurchases FAIL. Not initialized.",
            "OnPurchaseFailed: FAIL. Product: 'no_ads', PurchaseFailureReason: PaymentDeclined",
            "RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer",
            "ProcessPurchase: FAIL. Unrecognized product: 'gold'" })
        {
            Assert.Contains(line, log.ToString());
        }
    }

    [Fact]
    public void AnApprovedPurchaseRemovesAdsAndIsRestoredOnIPhone()
    {
        // Approve makes the stub store record and process the purchase. DeleteAll then removes No
        // Ads, so the iPhone restore must set it again through the store's replay.
        UnityPurchasing.Approve = true;
        IAPManager.Instance.BuyNoAds();
        Assert.Equal(1, PlayerPrefs.GetInt("No Ads"));
        PlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.IPhonePlayer;
        IAPManager.Instance.RestorePurchases();
        Assert.Equal(1, PlayerPrefs.GetInt("No Ads"));
        Assert.Contains("RestorePurchases continuing: True", log.ToString());
    }
}
