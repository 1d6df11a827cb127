/*
 * Plays short sound effects through one AudioSource on the single SoundManager, while SFX exposes
 * its four clips as static properties so callers need no reference. Both read instance, so Awake
 * must have run first.
 */
using UnityEngine;

public class SFX
{
    public static AudioClip click { get { return SoundManager.instance.click; } }
    public static AudioClip fire { get { return SoundManager.instance.fire; } }
    public static AudioClip money { get { return SoundManager.instance.money; } }
    public static AudioClip error { get { return SoundManager.instance.error; } }
}

public class SoundManager : MonoBehaviour
{
    public AudioClip click;
    public AudioClip fire;
    public AudioClip money;
    public AudioClip error;

    private AudioSource audioSrc;

    public static SoundManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        audioSrc = GetComponent<AudioSource>();
    }

    public static void PlaySFX(AudioClip clip, float volume = 1f, float pitchMin = 1f, float pitchMax = 1f)
    {
        // Pitch is drawn per call, so PromptManager's 0.95 to 1.05 range varies each click by up
        // to five percent; defaults keep 1.
        instance.audioSrc.pitch = Random.Range(pitchMin, pitchMax);
        instance.audioSrc.PlayOneShot(clip, volume);
    }
    
}
