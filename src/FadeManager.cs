/*
 * Fades its assigned image from black to clear when the scene starts, and back toward black after
 * FadeOut is called, using one timer that Update advances.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeManager : MonoBehaviour
{
    public static FadeManager instance;
    public Image fadeImage;
    public bool isFading;
    private float fadeTimer;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        isFading = true;
        fadeImage.enabled = true;
        fadeImage.color = Color.black;
    }

    // Update is called once per frame
    void Update()
    {
        if (fadeTimer > 10) //reset fade timer after 10 seconds
        {
            fadeTimer = 0;
        }
        else
        {
            fadeTimer += Time.deltaTime;
        }

        if (isFading)
        {
            FadeIn();
        }
        else
        {
            FadeOut();
        }
    }

    public void FadeIn()
    {
        isFading = true;
        if (isFading && fadeImage.enabled)
        {
            // Color.Lerp clamps its factor, so the image is fully clear one second after the timer
            // starts; it is then disabled, after which FadeIn changes nothing.
            fadeImage.color = Color.Lerp(Color.black, new Color(0, 0, 0, 0), fadeTimer);
            if (fadeImage.color.a <= 0)
            {
                fadeImage.enabled = false;
            }
            else
            {
                fadeImage.enabled = true;
            }
        }
    }

    public void FadeOut()
    {
        // Only the first call after fading in restarts the timer; later frames keep it running, so
        // each frame moves the colour a larger share toward black.
        if (isFading) fadeTimer = 0;
        isFading = false;
        fadeImage.enabled = true;
        fadeImage.color = Color.Lerp(fadeImage.color, Color.black, fadeTimer);
    }


}
