/*
 * Loops a clip by crossfading two AudioSources that play the same clip. In the last 20 % of the
 * clip, the idle partner audioSource2 starts from the beginning and ramps up. At the middle of
 * that window the two references swap, so audioSource always names the main source, and the
 * outgoing source ramps down until it ends. Fade starts a fade-out over fadeTimeSec from the
 * current moment and then stops. Pause and UnPause act only on the sources that were actually
 * playing.
 */
using UnityEngine;

public class AudioTemplate_Loop : AudioTemplate
{
    public override bool IsPlaying
    {
        get
        {
            // Unlike the base class, this counts either source, or a paused state, as playing.
            return base.gameObject.IsVisible() && (this.audioSource.isPlaying || this.audioSource2.isPlaying || this.paused || this.audioSource.loop);
        }
    }

    internal override void OnDisableAction()
    {
        if (AudioManager2.main != null)
        {
            this.original = null;
            this.lifeTime = 0f;
            this.fadeTimer = 0f;
            this.mixTimer = 0f;
            if (this.audioSource.isPlaying)
            {
                this.audioSource.Stop();
            }
            if (this.audioSource2.isPlaying)
            {
                this.audioSource2.Stop();
            }
        }
    }

    /// <summary>
    /// Both sources get the same clip and volume, so the partner sounds the same after a swap.
    /// audioSource2 stays disabled until a crossfade begins.
    /// </summary>
    public override void Setup(AudioData _data, float multiplier)
    {
        this.audioSource.Stop();
        this.audioSource.playOnAwake = false;
        this.audioSource2.Stop();
        this.audioSource2.playOnAwake = false;
        this.audioSource2.enabled = false;
        this.paused = false;
        this.settingVolumeMultiplier = multiplier;
        this.original = _data;
        this.startMix = false;
        this.stopOnFade = false;
        this.flexibleVolumeMultiplier = 1f;
        if (_data.randomData != null)
        {
            Audio_Setting random = _data.randomData.GetRandom();
            if (random != null)
            {
                this.audioSource.clip = random.clip;
                this.audioSource.volume = random.volume * multiplier;
                this.audioSource2.clip = this.audioSource.clip;
                this.audioSource2.volume = this.audioSource.volume;
            }
            else
            {
                this.audioSource.clip = _data.clip;
                this.audioSource.volume = _data.volume * multiplier;
                this.audioSource2.clip = this.audioSource.clip;
                this.audioSource2.volume = this.audioSource.volume;
            }
        }
        else
        {
            this.audioSource.clip = _data.clip;
            this.audioSource.volume = _data.volume * multiplier;
            this.audioSource2.clip = this.audioSource.clip;
            this.audioSource2.volume = this.audioSource.volume;
        }
        if (base.transform.parent != AudioManager2.main.transform)
        {
            base.transform.SetParent(AudioManager2.main.transform);
        }
    }

    /// <summary>
    /// Each setting is written to both sources, since either one can become the main source after a
    /// swap.
    /// </summary>
    public override void SetupMaxDistance(bool useSpecialRadius, float maxDistance)
    {
        if (useSpecialRadius)
        {
            this.audioSource.maxDistance = maxDistance;
            this.audioSource2.maxDistance = maxDistance;
            return;
        }
        this.audioSource.maxDistance = this.originalTemplate.audioSource.maxDistance;
        this.audioSource2.maxDistance = this.audioSource.maxDistance;
    }

    public override void SetupVolumeRollof(bool useSpecialVR, AudioRolloffMode mode)
    {
        if (useSpecialVR)
        {
            this.audioSource.rolloffMode = mode;
            this.audioSource2.rolloffMode = mode;
            return;
        }
        this.audioSource.rolloffMode = this.originalTemplate.audioSource.rolloffMode;
        this.audioSource2.rolloffMode = this.audioSource.rolloffMode;
    }

    public override void UpdateVolume(float multiplier)
    {
        if (this.original == null)
        {
            return;
        }
        this.settingVolumeMultiplier = multiplier;
        this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.flexibleVolumeMultiplier;
        this.audioSource2.volume = this.audioSource.volume;
    }

    public override void Play()
    {
        if (this.paused)
        {
            this.paused = false;
            if (this.pausedAS1 != null)
            {
                this.pausedAS1.UnPause();
            }
            if (this.pausedAS2 != null)
            {
                this.pausedAS2.UnPause();
            }
            return;
        }
        bool activated = false;
        if (!base.gameObject.IsVisible())
        {
            base.gameObject.SetActive(true);
            activated = true;
        }
        this.lifeTime = 0f;
        this.fadeTimer = 0f;
        this.startMix = false;
        this.audioSource.enabled = true;
        // The partner starts disabled and the crossfade is cleared, so a replay begins a fresh
        // cycle.
        this.audioSource2.enabled = false;
        this.mixTimer = 0f;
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

    public override void Pause()
    {
        if (this.paused)
        {
            return;
        }
        this.paused = true;
        // Only sources that were playing are recorded, so UnPause does not start an idle partner.
        if (this.audioSource.isPlaying)
        {
            this.pausedAS1 = this.audioSource;
            this.audioSource.Pause();
        }
        if (this.audioSource2.isPlaying)
        {
            this.pausedAS2 = this.audioSource2;
            this.audioSource2.Pause();
        }
    }

    public override void UnPause()
    {
        if (this.paused)
        {
            this.paused = false;
            if (this.pausedAS1 != null)
            {
                this.pausedAS1.UnPause();
            }
            if (this.pausedAS2 != null)
            {
                this.pausedAS2.UnPause();
            }
            // The recorded sources are cleared so that a later Pause records them afresh.
            this.pausedAS2 = this.pausedAS1 = null;
        }
    }

    public override void Stop()
    {
        this.original = null;
        this.audioSource.Stop();
        this.audioSource2.Stop();
        this.audioSource.enabled = false;
        this.audioSource2.enabled = false;
        this.lifeTime = 0f;
        this.fadeTimer = 0f;
        this.mixTimer = 0f;
        this.startMix = false;
        this.paused = false;
        this.stopOnFade = false;
        this.flexibleVolumeMultiplier = 1f;
        if (base.transform.parent != AudioManager2.main.transform)
        {
            base.transform.SetParent(AudioManager2.main.transform);
        }
    }

    /// <summary>
    /// Unlike the base class, this fades out from the current position. fadeTimer counts up from 0,
    /// and the template stops once it reaches fadeTimeSec.
    /// </summary>
    public override void Fade()
    {
        this.fadeTimer = 0f;
        this.stopOnFade = true;
    }

    public override void UpdateControl(float deltaTime)
    {
        if (this.paused || this.original == null)
        {
            return;
        }
        // lifeTime mirrors the main source's playback position instead of accumulating delta time.
        this.lifeTime = this.audioSource.time;
        // The crossfade window covers the last 20 % of the clip. For a 10 s clip it opens at 8 s,
        // and its middle, where the sources swap, is at 9 s.
        float mixWindow = this.original.clip.length * 0.2f;
        float fadeOut = 1f;
        // fadeOut falls linearly from 1 to 0 (fadeTimeSec 2, fadeTimer 0.5 gives 0.75) and scales
        // the main volume and both crossfade ramps.
        if (this.stopOnFade)
        {
            this.fadeTimer += deltaTime;
            if (this.fadeTimer < this.fadeTimeSec)
            {
                fadeOut = 1f - this.fadeTimer / this.fadeTimeSec;
                this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.flexibleVolumeMultiplier * fadeOut;
            }
            else
            {
                this.Stop();
                return;
            }
        }
        // After the swap the window is read from the outgoing source, so it keeps ramping down.
        float windowTime = this.audioSource2.enabled && !this.startMix ? this.audioSource2.time : this.lifeTime;
        // In the first half of the window, the partner starts quiet and rises with mixTimer /
        // halfWindow. In the 10 s example it reaches full volume near 9 s.
        if (windowTime >= this.original.clip.length - mixWindow)
        {
            float halfWindow = mixWindow * 0.5f;
            this.mixTimer += deltaTime;
            if (windowTime < this.original.clip.length - halfWindow)
            {
                if (!this.startMix)
                {
                    this.mixTimer = 0f;
                    this.startMix = true;
                    this.audioSource2.enabled = true;
                    this.audioSource2.volume = 0.05f;
                    // While fading out, no new partner is started.
                    if (!this.stopOnFade)
                    {
                        this.audioSource2.Play();
                    }
                }
                else
                {
                    this.audioSource2.volume = this.original.volume * this.settingVolumeMultiplier * (this.mixTimer / halfWindow) * this.flexibleVolumeMultiplier;
                    if (this.stopOnFade)
                    {
                        this.audioSource2.volume *= fadeOut;
                    }
                }
            }
            else
            {
                // At the middle of the window the references swap. The partner, now about
                // halfWindow into the clip, becomes audioSource at full volume, and the old main
                // source becomes audioSource2.
                if (this.startMix)
                {
                    this.startMix = false;
                    AudioSource previousSource = this.audioSource;
                    this.audioSource = this.audioSource2;
                    this.audioSource2 = previousSource;
                    this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.flexibleVolumeMultiplier * fadeOut;
                }
                // The outgoing source falls as mixTimer goes from halfWindow to mixWindow. For a
                // 10 s clip, mixTimer 1.5 gives half of full volume.
                this.audioSource2.volume = this.original.volume * this.settingVolumeMultiplier * (1f - (this.mixTimer - halfWindow) / halfWindow) * this.flexibleVolumeMultiplier;
                if (this.stopOnFade)
                {
                    this.audioSource2.volume *= fadeOut;
                }
            }
        }
        // Once the outgoing source has finished, it is disabled, which also returns windowTime to
        // the main source's position.
        if (this.audioSource2.enabled && !this.audioSource2.isPlaying)
        {
            this.lifeTime = this.audioSource.time;
            this.audioSource2.enabled = false;
        }
    }

    /// <summary>
    /// Calling UpdateControl with 0 reapplies the fade and crossfade volumes without advancing any
    /// timer.
    /// </summary>
    public override void OnChangeFlexibleVolume(float oldValue)
    {
        this.audioSource.volume = this.original.volume * this.settingVolumeMultiplier * this.flexibleVolumeMultiplier;
        this.UpdateControl(0f);
    }

    public AudioSource audioSource2;

    /// <summary>
    /// True from the partner's start until the swap.
    /// </summary>
    [SerializeField]
    private bool startMix;

    public AudioSource pausedAS1;

    public AudioSource pausedAS2;

    /// <summary>
    /// Seconds since the crossfade began; reset when the partner starts.
    /// </summary>
    [SerializeField]
    private float mixTimer;
}
