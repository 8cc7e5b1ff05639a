/*
 * Wraps one AudioSource, or a list of alternative sources, as a sound entry that AudioManager
 * finds by ID. A caller chooses the active source with Randomize or Synchronize and then calls
 * Play. IsPlaying, SetVolume and fades all act on that active source. Fades run as coroutines on
 * the assigned manager, so manager must be set before VolumeChange is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    /// <summary>
    /// The ID is worked out on first read and then cached. With useGameObjectNameForID it is the
    /// object name, plus the instance ID when playOnEnable is set, so each copy gets its own key
    /// (name "Step", instance 5120 gives "Step5120"). Otherwise the serialized _id is kept.
    /// Renaming the object later does not change the ID.
    /// </summary>
    public string ID
    {
        get
        {
            if (!this.initedID)
            {
                if (this.useGameObjectNameForID)
                {
                    if (this.playOnEnable)
                    {
                        this._id = base.gameObject.name + base.gameObject.GetInstanceID().ToString();
                    }
                    else
                    {
                        this._id = base.gameObject.name;
                    }
                }
                this.initedID = true;
            }
            return this._id;
        }
    }

    /// <summary>
    /// Falls back to an AudioSource on the same GameObject when none was assigned. It also makes
    /// that source active, so Play works before any Randomize call.
    /// </summary>
    private void Awake()
    {
        if (this.audioSource == null)
        {
            this.audioSource = base.GetComponent<AudioSource>();
        }
        this.activeSource = this.audioSource;
    }

    /// <summary>
    /// Deactivates the GameObjects that carry the main source and each random alternative. When the
    /// main source sits on this object, this also disables the object itself.
    /// </summary>
    public void Deactivate()
    {
        if (this.audioSource == null)
        {
            this.audioSource = base.GetComponent<AudioSource>();
        }
        this.activeSource = this.audioSource;
        if (this.audioSource != null)
        {
            this.audioSource.gameObject.SetActive(false);
        }
        foreach (AudioSource randomSource in this.randomList)
        {
            randomSource.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (this.playOnEnable)
        {
            // freeSoundInited limits registration to one time. If AudioManager.Instance is missing
            // on that enable, nothing happens and the next enable tries again.
            if (!this.freeSoundInited)
            {
                if (AudioManager.Instance != null && !AudioManager.Instance.sounds.ContainsInstance(this))
                {
                    this.freeSoundInited = true;
                    AudioManager.Instance.sounds.Add(this);
                    AudioManager.PlayAudio(this.ID, base.transform.position);
                    return;
                }
            }
            else if (AudioManager.Instance != null && AudioManager.Instance.sounds.ContainsInstance(this))
            {
                AudioManager.PlayAudio(this.ID, base.transform.position);
            }
        }
    }

    private void OnDisable()
    {
        // The fade coroutine runs on the manager rather than on this component, so
        // StopAllCoroutines would not reach it. It has to be stopped on the manager.
        if (this.smoothVolumeControl != null && this.manager != null)
        {
            this.manager.StopCoroutine(this.smoothVolumeControl);
            this.smoothVolumeControl = null;
        }
        base.StopAllCoroutines();
    }

    public void SetID(string _new_id)
    {
        this.initedID = true;
        this._id = _new_id;
    }

    public AudioSource GetActiveAudioSource()
    {
        return this.activeSource;
    }

    /// <summary>
    /// With randomize set, picks a random entry of randomList; integer Random.Range excludes its
    /// upper bound, so any index from 0 to Count-1 can come up. With randomize set and an empty
    /// list, the active source becomes null, and Play then only activates the object.
    /// </summary>
    public AudioSource Randomize()
    {
        if (this.randomize)
        {
            if (this.randomList.Count > 0)
            {
                this.activeSource = this.randomList[UnityEngine.Random.Range(0, this.randomList.Count)];
                return this.activeSource;
            }
        }
        else
        {
            this.activeSource = this.audioSource;
            return this.activeSource;
        }
        this.activeSource = null;
        return this.activeSource;
    }

    /// <summary>
    /// Picks the source that plays the clip other is playing. Returns null when other has no active
    /// source or no clip matches.
    /// </summary>
    public AudioSource Synchronize(AudioObject other)
    {
        AudioSource activeAudioSource = other.GetActiveAudioSource();
        if (activeAudioSource != null)
        {
            // A running fade is cancelled so it cannot keep writing to the newly chosen source.
            if (this.smoothVolumeControl != null)
            {
                this.manager.StopCoroutine(this.smoothVolumeControl);
                this.smoothVolumeControl = null;
            }
            if (this.randomize)
            {
                foreach (AudioSource randomSource in this.randomList)
                {
                    if (randomSource.clip == activeAudioSource.clip)
                    {
                        this.activeSource = randomSource;
                        return this.activeSource;
                    }
                }
            }
            else if (this.audioSource.clip == activeAudioSource.clip)
            {
                this.activeSource = this.audioSource;
                return this.activeSource;
            }
        }
        this.activeSource = null;
        return this.activeSource;
    }

    public void Play()
    {
        // Resetting lifeTime makes RemainsPlayingTimeSec count from the full clip length.
        this.lifeTime = 0f;
        if (!base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(true);
        }
        if (this.activeSource != null)
        {
            this.activeSource.gameObject.SetActive(true);
            this.activeSource.enabled = true;
            this.activeSource.Play();
        }
    }

    public bool IsPlaying()
    {
        return this.activeSource != null && base.gameObject.activeSelf && this.activeSource.isPlaying;
    }

    public bool Equal(AudioObject other)
    {
        return this.ID == other.ID && this.audioType == other.audioType;
    }

    /// <summary>
    /// Replaces any running fade. With stop_at_end, the active source is stopped once the target
    /// volume is reached.
    /// </summary>
    public void VolumeChange(float targetVolume, float time, bool stop_at_end = false)
    {
        if (this.smoothVolumeControl != null)
        {
            this.manager.StopCoroutine(this.smoothVolumeControl);
        }
        this.smoothVolumeControl = this.manager.StartCoroutine(this.SmoothVolume(targetVolume, time, stop_at_end));
    }

    /// <summary>
    /// Lerps from the starting volume to targetVolume by elapsed unscaled time divided by time.
    /// Mathf.Lerp clamps the ratio, so the last step lands on targetVolume (time 1, timer 1.02
    /// gives 1.02, clamped to 1). Unscaled time keeps fades moving when Time.timeScale is 0.
    /// Clearing smoothVolumeControl at the end turns VolumeControlIsActive false.
    /// </summary>
    private IEnumerator SmoothVolume(float targetVolume, float time, bool stop_at_end = false)
    {
        if (this.activeSource == null)
        {
            yield break;
        }
        float timer = 0f;
        float startVolume = this.activeSource.volume;
        while (timer < time && this.activeSource != null)
        {
            timer += Time.unscaledDeltaTime;
            yield return new WaitForSecondsRealtime(Time.unscaledDeltaTime);
            this.activeSource.volume = Mathf.Lerp(startVolume, targetVolume, timer / time);
        }
        if (stop_at_end && this.activeSource != null)
        {
            this.activeSource.Stop();
        }
        this.smoothVolumeControl = null;
    }

    public bool VolumeControlIsActive()
    {
        return this.smoothVolumeControl != null;
    }

    public float RemainsPlayingTimeSec()
    {
        if (this.activeSource == null)
        {
            return 0f;
        }
        // For a 3 s clip with lifeTime 1.2, this returns 1.8.
        return this.activeSource.clip.length - this.lifeTime;
    }

    public void SetVolume(float volume)
    {
        if (this.activeSource != null)
        {
            this.activeSource.volume = volume;
        }
    }

    [SerializeField]
    private string _id = "";

    [SerializeField]
    private AudioSource audioSource;

    public AudioObject.AudioType audioType;

    public bool randomize;

    [SerializeField]
    private List<AudioSource> randomList = new List<AudioSource>();

    public bool useGameObjectNameForID = true;

    public bool collapse;

    public float collapseTime = 0.5f;

    [Header("Free sounds")]
    public bool playOnEnable;

    [HideInInspector]
    public float lifeTime;

    [HideInInspector]
    public AudioManager manager;

    [SerializeField, HideInInspector]
    private bool freeSoundInited;

    private bool initedID;

    private AudioSource activeSource;

    private Coroutine smoothVolumeControl;

    [Serializable]
    public enum AudioType
    {
        Sound,
        Music
    }
}
