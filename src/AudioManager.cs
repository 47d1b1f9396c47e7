/*
 * Keeps one persistent audio object that plays sound effects and looping ambience according to the
 * saved "Sound" and "Lights" preferences, where a "Sound" value of 0 means sound is on. Awake
 * claims the static instance, builds a child 2D source for interface sounds and starts or mutes
 * the cricket and farm loops. Update then keeps the scene's audio listener on the player so
 * positional clips are heard from the player's spot. Named sounds are looked up in the
 * SoundLibrary on the same object.
 */
using UnityEngine;
using FennoTor.ZigZag;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{

    private bool soundOn;
    private AudioSource sfx2DSource;

    public static AudioManager instance;
    private Transform audioListener;
    private Transform playerT;
    private SoundLibrary library;
    private AudioSource[] musicSources;
    /// <summary>
    /// Gain passed to PlayOneShot: 1 when the "Sound" preference is 0 or missing, otherwise 0.
    /// </summary>
    public int masterVolume = 1;



    private void Awake()
    {
        //Avoid AudioManager double instace
        if (instance != null)
        {
            // A later copy destroys itself, so the first instance, which survives scene loads,
            // stays the only one.
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(this);

        //Sound ON or OFF
        masterVolume = (PlayerPrefs.GetInt("Sound") == 0) ? 1 : 0;

        library = GetComponent<SoundLibrary>();

        var newGameObject = new GameObject("2D SFX Source");
        sfx2DSource = newGameObject.AddComponent<AudioSource>();
        newGameObject.transform.parent = transform;

        audioListener = FindObjectOfType<AudioListener>().transform;
        playerT = FindObjectOfType<PlayerController>().transform;

        PlayCrickets();
        ToggleFarmSounds();

    }


    void Update()
    {
        // Unity reports a destroyed player as null, so after a scene change the player and
        // listener are looked up again; with no player present the listener stays where it is.
        if (playerT == null)
        {
            if (FindObjectOfType<PlayerController>() == null)
            {
                return;
            }
            playerT = FindObjectOfType<PlayerController>().transform;
            audioListener = FindObjectOfType<AudioListener>().transform;
        }

        audioListener.position = playerT.position;
    }


    public void PlaySound(AudioClip clip, Vector3 pos)
    {
        if (clip != null)
        {
            // PlayClipAtPoint creates a temporary source at pos, so loudness depends on distance
            // from the listener that Update keeps on the player.
            AudioSource.PlayClipAtPoint(clip, pos);
        }
    }


    public void PlaySound(string soundName, Vector3 pos)
    {
        PlaySound(library.GetClipFromName(soundName), pos);
    }


    public void Play2DSound(string soundName)
    {
        if (PlayerPrefs.GetInt("Sound") != 1)
        {
            sfx2DSource.PlayOneShot(library.GetClipFromName(soundName), masterVolume);
        }
    }


    public void PlayCrickets()
    {
        if (PlayerPrefs.GetInt("Sound") == 0 && PlayerPrefs.GetInt("Lights") == 1)
        {
            transform.FindChild("Night Crickets").GetComponent<AudioSource>().Play();
            transform.FindChild("Night Crickets").GetComponent<AudioSource>().mute = false;
        }
        else
        {
            transform.FindChild("Night Crickets").GetComponent<AudioSource>().Pause();
            transform.FindChild("Night Crickets").GetComponent<AudioSource>().mute = true;
        }
    }

    public void ToggleFarmSounds()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            transform.FindChild("On The Farm").GetComponent<AudioSource>().Pause();
            transform.FindChild("On The Farm").GetComponent<AudioSource>().mute = true;
        }
        else
        {
            transform.FindChild("On The Farm").GetComponent<AudioSource>().Play();
            transform.FindChild("On The Farm").GetComponent<AudioSource>().mute = false;
        }
    }

}
