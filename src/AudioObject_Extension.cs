/*
 * Provides linear lookups over an AudioObject list: by ID, by Equal (ID plus audioType) or by
 * being the very same instance. Each returns the first hit, or null or false when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AudioObject_Extension
{
    public static AudioObject GetItemByID(this List<AudioObject> list, string _mark)
    {
        foreach (AudioObject audioObject in list)
        {
            if (audioObject.ID == _mark)
            {
                return audioObject;
            }
        }
        return null;
    }

    public static AudioObject GetEqualItem(this List<AudioObject> list, AudioObject _equal_object)
    {
        foreach (AudioObject audioObject in list)
        {
            if (audioObject.Equal(_equal_object))
            {
                return audioObject;
            }
        }
        return null;
    }

    public static bool ContainsInstance(this List<AudioObject> list, AudioObject _instance)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Unity's == compares object identity here, so a different entry with the same ID does
            // not count.
            if (list[i] == _instance)
            {
                return true;
            }
        }
        return false;
    }
}
