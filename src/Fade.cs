/*
 * Fades a tagged full-screen image between clear and black: Fader sets the direction and duration,
 * and Update moves a 0–1 progress value each frame until it leaves that range.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    public static Fade Instance { get; set; }

    private Image fadeImage;
    private bool isInTransition;
    private float transition;
    private bool isShowing;
    private float duration;


    private void Awake()
    {
        Instance = this;
        // Starts by fading in from black; this call does not touch fadeImage, so it works before
        // the image is found.
        Fader(false, 0.5f);
        fadeImage = GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>();
    }

    private void Update()
    {
        if (!isInTransition)
        {
            return;
        }

        // Progress changes by deltaTime / duration, so a 0.5 s fade moves it 2 per second.
        transition += (isShowing) ? Time.deltaTime * (1 / duration) : -Time.deltaTime * (1 / duration);
        fadeImage.color = Color.Lerp(new Color(0, 0, 0, 0), Color.black, transition);

        if (transition > 1 || transition < 0)
        {
            isInTransition = false;
        }

        if (fadeImage.color.a <= 0)
        {
            // Disabling the fully clear image stops it drawing over the scene.
            fadeImage.enabled = false;
        }

    }


    public void Fader(bool showing, float duration)
    {
        if (showing)
        {
            fadeImage.enabled = true;
        }

        isShowing = showing;
        isInTransition = true;
        this.duration = duration;
        transition = (isShowing) ? 0 : 1;

    }
}
