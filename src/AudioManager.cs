/*
 * Plays sounds by ID through one shared manager that keeps the configured AudioObject entries as
 * templates and plays pooled clones of them. A request looks up the template and may be dropped by
 * the collapse rule. Otherwise it takes an idle clone with the same ID or instantiates one under
 * an AudioPool root object, copies the template's randomized settings and volume to it, and plays
 * it. Update ages playing clones, and that age drives the collapse rule. Background music is one
 * tracked clone that fades out while the next one fades in from silence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    public static AudioManager Instance => instance;


    public List<AudioObject> sounds = new List<AudioObject>() { };
    public List<AudioObject> audioPool = new List<AudioObject>() { };
    private GameObject clones_root;

    public float autoBlandingSec = 1;
    
    AudioObject currentMusic;

    private void Awake()
    {
        // A second manager destroys only its own component, not its GameObject, and returns before
        // touching any templates.
        if (instance == null)
            instance = this;
        else { Destroy(this); return; }

        foreach (AudioObject audio in sounds)
        {
            audio.manager = this;
            // The play methods only play clones taken from audioPool, never these entries.
            audio.Deactivate();
        }
    }

    private void Update()
    {
        for (int i = 0; i < audioPool.Count; i++)
        {
            if (audioPool[i] == null || !audioPool[i].IsPlaying()) { continue; }
            // lifeTime grows only while a clone is playing, and NeedCollapse compares it with
            // collapseTime.
            audioPool[i].lifeTime += Time.deltaTime;
        }
    }

    #region PlaySoundsMethods
    public static void PlayAudio(string _id)
    {
        if (Instance != null) { Instance.PlayAudioByID(_id); }
    }

    public static void PlayAudio(string _id, float delay)
    {
        if (Instance != null)
        {
            // StartTimer starts nothing when delay is zero or negative, so such a sound plays at once.
            if (delay <= 0) { Instance.PlayAudioByID(_id); }
            else { Instance.StartTimer(delay, () => Instance.PlayAudioByID(_id)); }
        }
    }


    public static void PlayAudio(string _id, Vector3 point)
    {
        if (Instance != null) { Instance.PlayAudioInPoint(_id, point); }
    }

    public static void PlayAudio(string _id, Vector3 point, float delay)
    {
        if (Instance != null)
        {
            if (delay <= 0) { Instance.PlayAudioInPoint(_id, point); }
            else { Instance.StartTimer(delay, () => Instance.PlayAudioInPoint(_id, point)); }
        }
    }

    #endregion

    #region PublicPlaySound
    public void PlayAudioByID(string _id)
    {
        AudioObject sound = sounds.GetItemByID(_id);
        if (sound == null) { return; }

        if (NeedCollapse(sound)) { return; }

        AudioObject audio = GetAudioFromPool(sound);
        sound.Randomize();
        audio.Synchronize(sound);
        UpdateAudioVolume(audio, sound);
        audio.Play();

    }

    public void PlayAudioInPoint(string _id, Vector3 point)
    {
        AudioObject sound = sounds.GetItemByID(_id);
        if (sound == null) { return; }

        if (NeedCollapse(sound)) { return; }

        AudioObject audio = GetAudioFromPool(sound);
        sound.Randomize();
        audio.Synchronize(sound);
        UpdateAudioVolume(audio, sound);

        audio.transform.position = point;

        audio.Play();
    }
    #endregion

    #region PrivatePlayMethods
    /// <summary>
    /// Nulls are collected first and removed after the loop, so removal cannot shift the indices
    /// being walked; idle clones are also deactivated on every pool request.
    /// </summary>
    private void CheckNullreferences()
    {
        List<AudioObject> nullObjects = new List<AudioObject>() { };
        for (int i = 0; i < audioPool.Count; i++)
        {
            if (audioPool[i] == null) { nullObjects.Add(audioPool[i]); }
            else
            if (!audioPool[i].IsPlaying()) { audioPool[i].gameObject.SetActive(false); }
        }

        for (int i = 0; i < nullObjects.Count; i++)
        {
            audioPool.Remove(nullObjects[i]);
        }
    }

    private AudioObject GetAudioFromPool(AudioObject original)
    {
        CheckNullreferences();

        // Entries here are non-null because CheckNullreferences has just removed destroyed ones.
        foreach (AudioObject audio in audioPool)
        {
            if (audio.Equal(original))
            {
                if (!audio.IsPlaying())
                    return audio;
            }
        }

        if (clones_root == null)
        {
            clones_root = new GameObject();
            clones_root.name = "AudioPool";
            clones_root.transform.position = Vector3.zero;
        }

        // The pool gains a clone whenever every matching clone is busy; nothing here shrinks it.
        AudioObject newAudio = Instantiate(original, clones_root.transform);
        newAudio.SetID(original.ID);
        audioPool.Add(newAudio);
        return newAudio;

    }

    /// <summary>
    /// True when the template has collapse set and one of its clones is playing and younger than
    /// collapseTime: with collapseTime 0.1, a request 0.05 seconds into a playing clone is dropped,
    /// while one at 0.15 seconds starts a second clone.
    /// </summary>
    private bool NeedCollapse(AudioObject original)
    {
        if (!original.collapse) { return false; }

        foreach (AudioObject audio in audioPool)
        {
            if (audio == null) { continue; }
            if (audio.Equal(original))
            {
                if (audio.IsPlaying())
                {
                    if (audio.lifeTime < original.collapseTime)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Copies the template's active source volume to the clone's; types other than Sound and Music
    /// leave it untouched.
    /// </summary>
    private void UpdateAudioVolume(AudioObject audio, AudioObject original)
    {
        AudioSource sAudio = original.GetActiveAudioSource();
        AudioSource tAudio = audio.GetActiveAudioSource();

        if (sAudio == null || tAudio == null) { return; }

        switch (audio.audioType)
        {
            case AudioObject.AudioType.Sound:
                tAudio.volume = sAudio.volume;
                break;
            case AudioObject.AudioType.Music:
                tAudio.volume = sAudio.volume;
                break;
        }
    }

    private void UpdateAudioVolume(AudioObject audio)
    {
        AudioObject originalAudio = sounds.GetEqualItem(audio);
        if (originalAudio != null)
        {
            UpdateAudioVolume(audio, originalAudio);
        }
    }

    /// <summary>
    /// Reapplies template volumes to every pooled clone of one type.
    /// </summary>
    public void UpdateVolume(AudioObject.AudioType audioType)
    {
        foreach (AudioObject audio in audioPool)
        {
            if (audio.audioType == audioType)
            {
                UpdateAudioVolume(audio);
            }
        }

    }

    #endregion

    #region Timers

    public Coroutine StartTimer(float time, UnityAction action)
    {
        if (time <= 0 || action == null) { return null; }

        return StartCoroutine(Timer_Coroutine(time, action));
    }

    IEnumerator Timer_Coroutine(float time, UnityAction action)
    {
        yield return new WaitForSeconds(time);
        if (action != null) { action.Invoke(); }
    }

    #endregion

    #region MusicMediaPlayer

    /// <summary>
    /// A call with only an ID binds to this overload rather than the one with defaults, by C#
    /// overload rules; both end in two-second fades.
    /// </summary>
    public static void PlayMusic(string _id)
    {
        if (Instance != null) { Instance.PlayBackgroundMusic(_id); }
    }

    public static void PlayMusic(string _id, float lastTrackFadeTime = 2, float volumeUpTime = 2)
    {
        if (Instance != null) { Instance.PlayBackgroundMusic(_id, lastTrackFadeTime, volumeUpTime); }
    }

    public static void StopMusic(float lastTrackFadeTime = 2)
    {
        if (Instance != null && Instance.currentMusic != null)
        {
            Instance.currentMusic.VolumeChange(0, lastTrackFadeTime, true);
            // The stopping track is no longer current, so asking for it again starts it anew.
            Instance.currentMusic = null;
        }
    }

    public void PlayBackgroundMusic(string _id, float lastTrackFadeTime = 2, float volumeUpTime = 2)
    {
        if (currentMusic != null)
        {
            // Asking for the track that is already playing does nothing, so that track is not
            // restarted.
            if (currentMusic.IsPlaying() && currentMusic.ID == _id) { return; }
            currentMusic.VolumeChange(0, lastTrackFadeTime, true);
        }
        // Becomes null when the ID is unknown, leaving no current track.
        currentMusic = PlayAudioSmooth(_id, volumeUpTime);
    }

    /// <summary>
    /// Starts a clone at zero volume and fades it up to the template's volume over time seconds;
    /// unlike PlayAudioByID it skips the collapse check.
    /// </summary>
    public AudioObject PlayAudioSmooth(string _id, float time = 2)
    {
        AudioObject sound = sounds.GetItemByID(_id);
        if (sound == null) { return null; }

        AudioObject audio = GetAudioFromPool(sound);
        sound.Randomize();
        audio.Synchronize(sound);

        audio.SetVolume(0);
        audio.VolumeChange(CustomizedOriginalVolume(audio), time, false);
        audio.Play();
        return audio;
    }

    public float CustomizedOriginalVolume(AudioObject audio)
    {
        if (audio == null) { return 0; }

        AudioObject originalAudio = sounds.GetEqualItem(audio);
        if (originalAudio == null) { return 0; }

        AudioSource aAudio = originalAudio.GetActiveAudioSource();
        if (aAudio == null) { return 0; }
        // 0.5 survives only for types other than Sound and Music; every failed lookup above
        // returns 0 instead.
        float resultVolume = 0.5f;

        switch (audio.audioType)
        {
            case AudioObject.AudioType.Sound:
                resultVolume = aAudio.volume;
                break;
            case AudioObject.AudioType.Music:
                resultVolume = aAudio.volume;
                break;
        }
        return resultVolume;
    }

    /// <summary>
    /// Fades toward a fraction of the template volume: targetPercent 0.3 with a template volume of
    /// 0.8 goes to 0.24 over time seconds.
    /// </summary>
    public void MusicVolumeToPercent(float targetPercent, float time)
    {
        if (currentMusic == null) { return; }
        currentMusic.VolumeChange(CustomizedOriginalVolume(currentMusic) * targetPercent, time, false);
    }

    public void MusicRecoverVolume()
    {
        if(currentMusic == null) { return; }
        // The fade back always lasts two seconds, whatever time the last change used.
        currentMusic.VolumeChange(CustomizedOriginalVolume(currentMusic), 2, false);
    }

    #endregion
}
