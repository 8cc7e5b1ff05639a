/*
 * Plays clips grouped into typed AudioList sets through one shared manager, with each set owning a
 * pool of reusable AudioTemplate instances created under the manager. Playing by ID finds the clip
 * and its set, applies the collapse rule, takes an idle template, sets it up with the clip and its
 * type's volume multiplier, and plays it. Update drives every playing template each frame. About
 * every five seconds it starts a track from the first Music set if no music is playing, skipping
 * recent picks held in lastMusic. Music has its own multiplier and every other type shares one.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager2 : MonoBehaviour
{
    private static AudioManager2 instance;
    public static AudioManager2 main => instance;

    [Header("Main Data")]
    public List<AudioList> audioSet = new List<AudioList>() { };
    private float soundVolumeMultiplier = 1;
    private float musicVolumeMultiplier = 1;

    /// <summary>
    /// Starts at its limit, so the first music check runs on the second frame and later ones about
    /// every five seconds.
    /// </summary>
    float musicChangeControTimer = 5;

    /// <summary>
    /// Tracks picked by NextMusicTrack, so a track is not repeated until the others have played.
    /// </summary>
    private List<AudioData> lastMusic = new List<AudioData>() { };

    private void Awake()
    {
        if(instance == null) { instance = this; } else { Destroy(this); }
    }

    public void PreLoadClips()
    {
        for (int i = 0; i < audioSet.Count; i++)
        {
            for (int j = 0; j < audioSet[i].audioList.Count; j++)
            {
                audioSet[i].audioList[j].clip.LoadAudioData();
            }
        }
    }

    private void Start()
    {
        // Multipliers set before Start are reset to 1 here.
        soundVolumeMultiplier = 1;
        musicVolumeMultiplier = 1;
    }

    private void Update()
    {
        for (int i = 0; i < audioSet.Count; i++)
        {
            var pool = audioSet[i].pool;
            for (int j = 0; j < pool.Count; j++)
            {
                if (pool[j].IsPlaying) { pool[j].UpdateControl(Time.deltaTime); }
            }
        }

        if (musicChangeControTimer > 5) { musicChangeControTimer = 0; BackgroundMusicControl(); }
        else { musicChangeControTimer += Time.deltaTime; }
    }

    public static void PlayClick()
    {
        main.PlayAudio("click", AudioType.UI);
    }

    #region Settings
    /// <summary>
    /// Stores both multipliers and pushes the one matching each set's type to all of that set's
    /// templates, playing or not.
    /// </summary>
    public void UpdateVolumeSettings(float sounds, float music)
    {
        soundVolumeMultiplier = sounds;
        musicVolumeMultiplier = music;

        for (int i = 0; i < audioSet.Count; i++)
        {
            float mult = GetVolumeMultiplier(audioSet[i].type);
            var pool = audioSet[i].pool;
            for (int j = 0; j < pool.Count; j++)
            {
                pool[j].UpdateVolume(mult);
            }
        }
    }

    public void UpdateVolumeSettings()
    {
        soundVolumeMultiplier = 1;
        musicVolumeMultiplier = 1;
        for (int i = 0; i < audioSet.Count; i++)
        {
            float mult = GetVolumeMultiplier(audioSet[i].type);
            var pool = audioSet[i].pool;
            for (int j = 0; j < pool.Count; j++)
            {
                pool[j].UpdateVolume(mult);
            }
        }
    }

    public float GetVolumeMultiplier(AudioType type)
    {
        if (type == AudioType.Music)
        {
            return musicVolumeMultiplier;
        }

        return soundVolumeMultiplier;
    }
    #endregion

    #region Play
    /// <summary>
    /// Finds the first set listing the ID only to learn its type, then plays through the typed
    /// lookup; an unknown ID returns null.
    /// </summary>
    public AudioTemplate PlayAudio(string id)
    {
        for (int i = 0; i < audioSet.Count; i++)
        {
            var aList = audioSet[i].audioList;
            for (int j = 0; j < aList.Count; j++)
            {
                if (aList[j].ID == id)
                {
                    AudioType type = audioSet[i].type;
                    return PlayAudio(id, type);
                }
            }
        }
        return null;
    }

    public AudioTemplate PlayAudio(string id, AudioType type)
    {
        AudioList setToCustomize = null;
        AudioData data = GetAudioData(id, type, ref setToCustomize);
        return PlayAudio(data, type, setToCustomize);
    }

    public AudioData GetAudioData(string id, AudioType type)
    {
        AudioList setToCustomize = null;
        return GetAudioData(id, type, ref setToCustomize);
    }

    /// <summary>
    /// set ends on the set that holds the clip, which PlayAudio needs to pick a template, and is
    /// null when nothing matches.
    /// </summary>
    public AudioData GetAudioData(string id, AudioType type, ref AudioList set)
    {
        for (int i = 0; i < audioSet.Count; i++)
        {
            if (audioSet[i].type == type)
            {
                set = audioSet[i];
                var aList = audioSet[i].audioList;
                for (int j = 0; j < aList.Count; j++)
                {
                    if (aList[j].ID == id)
                    {
                        return aList[j];
                    }
                }
            }
        }
        set = null;
        return null;
    }


    public AudioTemplate PlayAudio(AudioData data, AudioType type, AudioList set)
    {
        if (data == null) { return null; }

        // A collapsing clip is skipped while a template of the same set still plays it and is
        // younger than collapseTime.
        if (data.collapse)
        {
            if (set.GetCollapsedTemplate(data) != null)
            {
                return null;
            }
        }

        AudioTemplate template = set.GetTemplate(transform);
        if (template == null) { return null; }

        float mult = GetVolumeMultiplier(type);
        template.Setup(data, mult);
        template.Play();
        return template;

    }

    /// <summary>
    /// Unknown IDs and collapsed plays return null, and nothing is moved.
    /// </summary>
    public AudioTemplate PlayAudioInWorld(string id, AudioType type, Vector3 pos, Transform parent = null)
    {
        AudioTemplate audio = PlayAudio(id, type); 
        if (audio != null) 
        {
            audio.transform.position = pos;
            if (parent != null) { audio.transform.SetParent(parent); }
        }
        return audio;

    }

    /// <summary>
    /// With checkPlayingMusic true, every playing music template is stopped first; the next track
    /// only ever comes from the first Music set.
    /// </summary>
    public void NextMusicTrack(bool checkPlayingMusic)
    {
        if (checkPlayingMusic)
        {
            for (int i = 0; i < audioSet.Count; i++)
            {
                if (audioSet[i].type == AudioType.Music)
                {
                    var pool = audioSet[i].pool;
                    for (int j = 0; j < pool.Count; j++)
                    {
                        if (pool[j].IsPlaying)
                        {
                            pool[j].audioSource.Stop();
                        }
                    }
                }
            }
        }

        for (int i = 0; i < audioSet.Count; i++)
        {
            if (audioSet[i].type == AudioType.Music)
            {
                AudioData data = audioSet[i].GetRandomData(ref lastMusic);
                PlayAudio(data, AudioType.Music, audioSet[i]);
                lastMusic.Add(data);

                return;
            }
        }
    }

    /// <summary>
    /// Starts the next track only when no template in any Music set is playing.
    /// </summary>
    void BackgroundMusicControl()
    {

        for (int i = 0; i < audioSet.Count; i++)
        {

            if (audioSet[i].type == AudioType.Music)
            {
                var pool = audioSet[i].pool;
                for (int j = 0; j < pool.Count; j++)
                {
                    if (pool[j].IsPlaying)
                    {
                        return;
                    }
                }

            }

        }

        NextMusicTrack(false);
    }

    #endregion
}

[System.Serializable]
public class AudioData
{
    /// <summary>
    /// The ID is the clip's name, so lookups match on clip names and the first entry with a given
    /// name wins.
    /// </summary>
    public string ID => clip.name;

    public AudioClip clip;

    public bool collapse = false;
    public float collapseTime = 0;

    [Range(0,1)] public float volume = 1;

    public AudioRandomClips randomData;
}

/// <summary>
/// Music uses the music multiplier; UI and World both use the sound multiplier.
/// </summary>
public enum AudioType
{
    UI,
    Music,
    World
}

[System.Serializable]
public class AudioList
{
    public string name;
    public AudioType type;
    public AudioTemplate audioTemplatePrefab;

    public List<AudioData> audioList = new List<AudioData>() { };
    public List<AudioTemplate> pool = new List<AudioTemplate>() { };

    public AudioData GetRandomData()
    {
        if (audioList.Count == 0) { return null; }

        return audioList[Random.Range(0, audioList.Count)];
    }

    /// <summary>
    /// Picks at random among the tracks not in exceptList. When the history has as many entries as
    /// the list, it resets: with one track it is cleared, otherwise only the last pick stays. For
    /// tracks A, B and C with history A, B, C, the history becomes C and the choice is between A
    /// and B.
    /// </summary>
    public AudioData GetRandomData(ref List<AudioData> exceptList)
    {
        if (audioList.Count == 0) { return null; }
        if(exceptList.Count == audioList.Count)
        {
            if (audioList.Count == 1)
            {
                exceptList.Clear();
            }
            else
            {
                var last = exceptList[exceptList.Count-1];
                exceptList.Clear();
                exceptList.Add(last);
            }
        }

        List<AudioData> exeptedData = new List<AudioData>() { };
        for (int i = 0; i < audioList.Count; i++)
        {
            if (!exceptList.Contains(audioList[i]))
            {
                exeptedData.Add(audioList[i]);
            }
        }

        return exeptedData[Random.Range(0, exeptedData.Count)];
    }

    /// <summary>
    /// Reuses the first template that is not playing, otherwise instantiates one from the prefab
    /// and adds it, so the pool only grows.
    /// </summary>
    public AudioTemplate GetTemplate(Transform parent)
    {
        for (int i = 0; i < pool.Count; i++)
        {

            if (!pool[i].IsPlaying)
            {
                return pool[i];
            }

        }

        AudioTemplate newTemplate = GameObject.Instantiate(audioTemplatePrefab, parent);
        newTemplate.originalTemplate = audioTemplatePrefab;
        pool.Add(newTemplate);

        return newTemplate;
    }

    /// <summary>
    /// Matches a playing template whose original field is this same data object and whose lifeTime
    /// is below collapseTime.
    /// </summary>
    public AudioTemplate GetCollapsedTemplate(AudioData _data)
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i].original == _data && pool[i].IsPlaying && pool[i].lifeTime < _data.collapseTime)
            {
                return pool[i];
            }
        }

        return null;
    }
}

[System.Serializable]
public class AudioTemplateList
{
    public AudioType type;
    public List<AudioTemplate> list = new List<AudioTemplate>() { };
}
