/*
 * Finds an audio clip by name with a linear scan of clips, giving null when no name matches.
 */
using UnityEngine;

public class SoundLibrary : MonoBehaviour
{
    public AudioClip[] clips;

    public AudioClip GetClipFromName(string clipName)
    {
        foreach (AudioClip clip in clips)
        {
            if (clip.name == clipName)
            {
                return clip;
            }
        }
        return null;
    }
}
