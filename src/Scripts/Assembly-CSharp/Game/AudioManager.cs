/*
 * Plays sound effects loaded from Resources, caching each clip by id and giving every play its own
 * child GameObject with an AudioSource. Playback is skipped while the saved mute flag is on;
 * one-shot sources destroy themselves, and looped ones stay until Stop is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : BaseMonoSingleton<AudioManager>
{
    private Dictionary<eAudioId, AudioClip> dictionary = new Dictionary<eAudioId, AudioClip>();

    private Dictionary<eAudioId, float> volumesCtl = new Dictionary<eAudioId, float>();

    private string AUDIO_ROOT = "audio";

    private List<AudioSource> mCahces = new List<AudioSource>();

    /// <summary>
    /// Mute state persisted through HPrefs as 1 for muted or 0; the default of 0 means sound is on.
    /// </summary>
    public static bool IsMuted
    {
        get { return HPrefs.GetValue<int>("PUZZLEBOX_SOUND_EFFECT", 0) == 1; }
        set { HPrefs.SetValue<int>("PUZZLEBOX_SOUND_EFFECT", value ? 1 : 0); }
    }

    private string GetAudioPath(eAudioId eAudioId)
    {
        return string.Format("{0}/{1}", AUDIO_ROOT, eAudioId);
    }

    public override void Initialize()
    {

    }

    /// <summary>
    /// Returns null when muted, so callers must null-check. A clip missing from the cache loads
    /// from "audio/" plus the enum member's name. Non-looping objects are destroyed two seconds
    /// after the clip's length so the sound can finish. Volume comes from volumesCtl, else 1.
    /// </summary>
    public AudioSource Play(eAudioId eAudioId, bool isLoop = false)
    {
        if (IsMuted)
        {
            return null;
        }
        AudioSource audioSource = null;
        eAudioId id = eAudioId;
        AudioClip clip = dictionary.TryGet(id);
        if (clip == null)
        {
            string path = GetAudioPath(eAudioId);
            clip = Resources.Load<AudioClip>(path);
            dictionary.TryAdd(eAudioId, clip);
        }
        GameObject go = new GameObject("AudioSource");
        go.transform.SetParent(transform);
        audioSource = go.GetOrAddComponent<AudioSource>();
        if (!isLoop)
        {
            Destroy(go, clip.length + 2);
        }
        float volume = volumesCtl.TryGet(eAudioId, 1);
        audioSource.loop = isLoop;
        audioSource.volume = volume;
        audioSource.clip = clip;
        if (isLoop)
        {
            audioSource.Play();
        }
        else
        {
            audioSource.PlayOneShot(clip);
        }
        return audioSource;
    }

    public static AudioSource PlayOneShot(eAudioId eAudioId)
    {
        return Instance.Play(eAudioId, false);
    }

    public static AudioSource PlayLoop(eAudioId eAudioId)
    {
        return Instance.Play(eAudioId, true);
    }

    /// <summary>
    /// Destroys the source's GameObject after 0.1 seconds; a null or already destroyed source fails
    /// Unity's bool check and is ignored.
    /// </summary>
    public static void Stop(AudioSource audioSource)
    {
        if (audioSource)
        {
            GameObject.Destroy(audioSource.gameObject, 0.1f);
        }
    }
}
