/*
 * Keeps a static instance, set in Awake, so that PlayClip can play any clip, looped or not, on
 * this object's own AudioSource.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioClip duckRocketJump;
    public AudioClip duckSplash;

    private void Awake()
    {
        instance = this;
    }

    public static void PlayClip(AudioClip clip, bool loop)
    {
        AudioSource source = instance.GetComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }
}
