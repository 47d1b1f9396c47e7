// The host, in the engine's place: builds the store scene in code, plays frames of 1/60 s and turns typed
// commands into the button presses and touches the scene would send.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using FennoTor.ZigZag;

public static class Program
{
    /// <summary>
    /// Loads "Store" first because in this engine that destroys every root object not marked to
    /// keep, so objects from an earlier build are gone before new ones are made. Awake and Start
    /// only run on the next Engine.Frame, so every field they read, such as currencyText or the
    /// character children, is set here before any frame is played.
    /// </summary>
    public static CharacterSelection BuildScene(string[] characters = null)
    {
        SceneManager.LoadScene("Store");
        new GameObject("Main Camera").AddComponent<AudioListener>();
        new GameObject("Player").AddComponent<PlayerController>();
        new GameObject("Coin").AddComponent<PickUp>();

        var audio = new GameObject("AudioManager");
        // One clip named "Buttons"; the tests expect it played as "Buttons 1" on each browse.
        audio.AddComponent<SoundLibrary>().clips = new[] { new AudioClip { name = "Buttons" } };
        foreach (string music in new[] { "Night Crickets", "On The Farm" })
        {
            // The music sources are children of AudioManager, which the tests look up by these
            // names.
            Child(music, audio).AddComponent<AudioSource>();
        }
        audio.AddComponent<AudioManager>();

        new GameObject("UIManager").AddComponent<UIManager>().currencyText = new GameObject("Coins").AddComponent<Text>();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The tag is how Main and the tests find this image again.
        var fade = new GameObject("Fade") { tag = "Fade" };
        fade.AddComponent<Image>();
        fade.AddComponent<Fade>();
        var fadeManager = new GameObject("FadeManager");
        fadeManager.AddComponent<FadeManager>().fadeImage = fadeManager.AddComponent<Image>();
        new GameObject("IAPManager").AddComponent<IAPManager>();

        var store = new GameObject("Characters");
        // Child order is browsing order, with index 0 first; the tests pass twelve names to check
        // wrapping.
        foreach (string character in characters ?? new[] { "Chick", "Pig", "Cow", "Sheep" })
        {
            Child(character, store);
        }
        var selection = store.AddComponent<CharacterSelection>();
        selection.characterNameText = new GameObject("Name").AddComponent<Text>();
        selection.characterCostText = new GameObject("Cost").AddComponent<Text>();
        // Plain objects whose activeSelf shows which of the two is up; Main prints Play or Buy
        // from playButton.
        selection.buyButton = new GameObject("Buy");
        selection.playButton = new GameObject("Play");
        return selection;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// At 1/60 s a frame, Play(60) is one second of WaitForSeconds time.
    /// </summary>
    public static void Play(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1 / 60f);
        }
    }

    public static void Main()
    {
        // The loop's first pass uses an empty line, so it plays a second and prints the starting
        // state before any input is read.
        var store = BuildScene();
        var fadeImage = GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>();
        // Ends at the end of input, or once the scene is no longer Store, as after play or back
        // has faded into playScene.
        for (string line = ""; line != null && SceneManager.GetActiveScene().name == "Store"; line = Console.ReadLine())
        {
            string[] words = line.Split(' ');
            switch (words[0])
            {
                case "": break;
                case "left": store.LeftButton(); break;
                case "right": store.RightButton(); break;
                case "buy": store.BuyCharacterButton(); break;
                case "play": store.PlayCharacterButton(); break;
                case "back": store.BackButton(); break;
                case "noads": IAPManager.Instance.BuyNoAds(); break;
                case "restore": IAPManager.Instance.RestorePurchases(); break;
                case "drag":
                    // The touch is cleared after the 60 frames, but the Mouse X axis and
                    // pointerOverUI keep their values until the next drag.
                    Input.touches = new[] { new Touch { phase = TouchPhase.Moved } };
                    Input.axes["Mouse X"] = float.Parse(words[1]);
                    EventSystem.pointerOverUI = words.Length > 2 && words[2] == "ui";
                    break;
                default:
                    Console.WriteLine("commands: left, right, buy, play, back, noads, restore, drag DX, drag DX ui");
                    // continue skips the frames and the status line; the for loop still reads the
                    // next line.
                    continue;
            }
            Play(60);
            Input.touches = new Touch[0];
            Console.WriteLine($"[{SceneManager.GetActiveScene().name}] {store.characterNameText.text}, cost {store.characterCostText.text}"
                + $" | coins {UIManager.instance.currencyText.text} | {(store.playButton.activeSelf ? "Play" : "Buy")}"
                + $" | fade {fadeImage.color.a:0.00} | turn {store.transform.eulerAngles.y:0.#}"
                + $" | sounds: {string.Join(", ", AudioSource.played)}");
            // Cleared so that each status line lists only the sounds of its own command.
            AudioSource.played.Clear();
        }
        // Writes the prefs to PlayerPrefs.txt, so coins and owned characters are there on the next
        // run.
        PlayerPrefs.Save();
    }
}
