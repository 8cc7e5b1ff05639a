/*
 * Pairs a clip with a playback volume, which the Inspector limits to 0–1.
 */
using System;
using UnityEngine;

[Serializable]
public class Audio_Setting
{
    public AudioClip clip;

    [Range(0f, 1f)]
    public float volume = 1f;
}
