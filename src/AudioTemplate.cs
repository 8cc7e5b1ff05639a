/*
 * Drives one AudioSource as a reusable player for an AudioData entry. Setup loads the clip and
 * base volume, Play starts it, and UpdateControl, advanced by a delta time, runs the fade-in and
 * fade-out. Stop clears the data and parks the object under AudioManager2.main. Volume is built as
 * original.volume × settingVolumeMultiplier × fadeMultiplier × flexibleVolumeMultiplier. Setup
 * must come before Play and before any change to FlexibleVolumeMultiplier, since both read
 * original.
 */
using UnityEngine;
using UnityEngine.Events;

public class AudioTemplate : MonoBehaviour
{
    public virtual bool IsPlaying
    {
        get
        {
            // && binds before ||, so a looping source counts as playing even while paused, as long
            // as IsVisible holds for the object.
            return base.gameObject.IsVisible() && (this.audioSource.isPlaying && !this.paused || this.audioSource.loop);
        }
    }

    public float SettingVolumeMultiplier
    {
        get
        {
            return this.settingVolumeMultiplier;
        }
    }

    public bool IsPaused
    {
        get
        {
            return this.paused;
        }
    }

    public float FlexibleVolumeMultiplier
    {
        get
        {
            return this.flexibleVolumeMultiplier;
        }
        set
        {
            // The new multiplier is applied at once through OnChangeFlexibleVolume, and the old
            // value is passed on for overrides.
            float oldValue = this.flexibleVolumeMultiplier;
            this.flexibleVolumeMultiplier = value;
            this.OnChangeFlexibleVolume(oldValue);
        }
    }

    private void OnDisable()
    {
        this.OnDisableAction();
    }

    /// <summary>
    /// Clearing original makes UpdateControl and UpdateVolume skip this template until the next
    /// Setup.
    /// </summary>
    internal virtual void OnDisableAction()
    {
        if (AudioManager2.main != null)
        {
            this.original = null;
            this.lifeTime = 0f;
            this.fadeTimer = 0f;
            if (this.audioSource.isPlaying)
            {
                this.audioSource.Stop();
            }
        }
    }

    /// <summary>
    /// Stops first and drops a pause, so a reused template cannot keep playing its previous clip
    /// and its Play starts the new one. Requires AudioManager2.main and reparents the template
    /// under it.
    /// </summary>
    public virtual void Setup(AudioData _data, float multiplier)
    {
        this.audioSource.Stop();
        this.audioSource.playOnAwake = false;
        this.settingVolumeMultiplier = multiplier;
        this.paused = false;
        this.original = _data;
        this.flexibleVolumeMultiplier = 1f;
        // A random variant replaces the data's own clip and volume. An empty variant list falls
        // back to _data.clip.
        if (_data.randomData != null)
        {
            Audio_Setting random = _data.randomData.GetRandom();
            if (random != null)
            {
                this.audioSource.clip = random.clip;
                this.audioSource.volume = random.volume * multiplier;
            }
            else
            {
                this.audioSource.clip = _data.clip;
                this.audioSource.volume = _data.volume * multiplier;
            }
        }
        else
        {
            this.audioSource.clip = _data.clip;
            this.audioSource.volume = _data.volume * multiplier;
        }
        if (base.transform.parent != AudioManager2.main.transform)
        {
            base.transform.SetParent(AudioManager2.main.transform);
        }
    }

    /// <summary>
    /// Without a special radius, the value is copied back from originalTemplate's source, so a
    /// radius set for an earlier use does not carry over.
    /// </summary>
    public virtual void SetupMaxDistance(bool useSpecialRadius, float maxDistance)
    {
        if (useSpecialRadius)
        {
            this.audioSource.maxDistance = maxDistance;
            return;
        }
        this.audioSource.maxDistance = this.originalTemplate.audioSource.maxDistance;
    }

    public virtual void SetupVolumeRollof(bool useSpecialVR, AudioRolloffMode mode)
    {
        if (useSpecialVR)
        {
            this.audioSource.rolloffMode = mode;
            return;
        }
        this.audioSource.rolloffMode = this.originalTemplate.audioSource.rolloffMode;
    }

    /// <summary>
    /// fadeMultiplier is left out here. For a template with a fade, the next UpdateControl puts the
    /// fade factor back.
    /// </summary>
    public virtual void UpdateVolume(float multiplier)
    {
        if (this.original == null)
        {
            return;
        }
        this.settingVolumeMultiplier = multiplier;
        this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.flexibleVolumeMultiplier;
    }

    public virtual void Play()
    {
        // A paused template resumes where it stopped instead of restarting.
        if (this.paused)
        {
            this.paused = false;
            this.audioSource.UnPause();
            return;
        }
        bool activated = false;
        if (!base.gameObject.IsVisible())
        {
            base.gameObject.SetActive(true);
            activated = true;
        }
        // This reads fadeTimer before it is reset below. Stop and OnDisableAction leave fadeTimer
        // at 0, so a template with a fade starts silent and UpdateControl raises the volume.
        if (this.fadeTimeSec > 0f)
        {
            this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.fadeTimer / this.fadeTimeSec * this.flexibleVolumeMultiplier;
        }
        this.lifeTime = 0f;
        this.fadeTimer = 0f;
        this.audioSource.enabled = true;
        if (activated)
        {
            AudioManager2.main.StartTimerForEndOfFrame(delegate
            {
                this.audioSource.Play();
            });
            return;
        }
        this.audioSource.Play();
    }

    public virtual void Pause()
    {
        if (this.paused)
        {
            return;
        }
        this.paused = true;
        this.audioSource.Pause();
    }

    public virtual void UnPause()
    {
        if (this.paused)
        {
            this.paused = false;
            this.audioSource.UnPause();
        }
    }

    /// <summary>
    /// Resets timers and flags and restores flexibleVolumeMultiplier to 1, so these values from
    /// this use do not carry into the next Setup.
    /// </summary>
    public virtual void Stop()
    {
        this.original = null;
        this.audioSource.Stop();
        this.audioSource.enabled = false;
        this.lifeTime = 0f;
        this.fadeTimer = 0f;
        this.stopOnFade = false;
        this.paused = false;
        if (base.transform.parent != AudioManager2.main.transform)
        {
            base.transform.SetParent(AudioManager2.main.transform);
        }
        this.flexibleVolumeMultiplier = 1f;
    }

    /// <summary>
    /// Jumps lifeTime to the start of the fade-out tail, so UpdateControl begins counting fadeTimer
    /// down at once. stopOnFade then stops the template when fadeTimer reaches 0 (4 s clip,
    /// fadeTimeSec 1: lifeTime becomes 3 and the template stops about 1 s later). This takes effect
    /// only when fadeTimeSec &gt; 0.
    /// </summary>
    public virtual void Fade()
    {
        this.lifeTime = this.original.clip.length - this.fadeTimeSec;
        this.stopOnFade = true;
    }

    public virtual void UpdateControl(float deltaTime)
    {
        if (this.paused || this.original == null)
        {
            return;
        }
        // With a fade, the fade block below already counts lifeTime once.
        if (this.original.collapse && this.fadeTimeSec <= 0f)
        {
            this.lifeTime += deltaTime;
        }
        // lifeTime, not the playback position, drives this. fadeTimer climbs to fadeTimeSec at the
        // start and falls back to 0 over the last fadeTimeSec of the clip. For a 5 s clip with
        // fadeTimeSec 1, volume rises over seconds 0–1 and falls after second 4.
        if (this.fadeTimeSec > 0f)
        {
            this.lifeTime += deltaTime;
            if (this.lifeTime > this.original.clip.length - this.fadeTimeSec)
            {
                this.fadeTimer -= deltaTime;
                this.fadeMultiplier = Mathf.Clamp(this.fadeTimer / this.fadeTimeSec, 0f, 1f);
                if (this.fadeTimer <= 0f)
                {
                    // Without stopOnFade both counters restart, so a looping clip fades in again
                    // on its next pass.
                    this.lifeTime = 0f;
                    this.fadeTimer = 0f;
                    if (this.stopOnFade)
                    {
                        this.Stop();
                        return;
                    }
                }
            }
            else if (this.fadeTimer < this.fadeTimeSec)
            {
                this.fadeTimer += deltaTime;
                this.fadeMultiplier = Mathf.Clamp(this.fadeTimer / this.fadeTimeSec, 0f, 1f);
            }
            this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.fadeMultiplier * this.flexibleVolumeMultiplier;
        }
    }

    /// <summary>
    /// Keeps the current fadeMultiplier, so a change made mid-fade stays in step with the fade.
    /// </summary>
    public virtual void OnChangeFlexibleVolume(float oldValue)
    {
        this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.fadeMultiplier * this.flexibleVolumeMultiplier;
    }

    public AudioType audioType;

    public AudioSource audioSource;

    public float fadeTimeSec;

    public AudioTemplate originalTemplate;

    [HideInInspector]
    public AudioData original;

    [HideInInspector]
    public float lifeTime;

    internal float settingVolumeMultiplier = 1f;

    internal float fadeTimer;

    internal float fadeMultiplier = 1f;

    internal bool stopOnFade;

    internal bool paused;

    [SerializeField]
    protected float flexibleVolumeMultiplier = 1f;
}
