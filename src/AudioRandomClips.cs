/*
 * Holds alternative clip settings and returns one picked at random, or null when the list is
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioRandomClips : MonoBehaviour
{
    public Audio_Setting GetRandom()
    {
        if (this.clips.Count == 0)
        {
            return null;
        }
        return this.clips[UnityEngine.Random.Range(0, this.clips.Count)];
    }

    public List<Audio_Setting> clips = new List<Audio_Setting>();
}
