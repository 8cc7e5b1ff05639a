/*
 * Invokes every UnityEvent in the list whose key equals the string passed to OnAnimationEvent.
 * Entries that share a key all fire, in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventsListener : MonoBehaviour
{
    public List<String_Event> events = new List<String_Event>();
    public void OnAnimationEvent(string key)
    {
        foreach (var e in events)
        {
            if (e.key == key)
            {
                e.actions?.Invoke();
            }
        }
    }
}

[System.Serializable]
public class String_Event
{
    public string key;
    public UnityEvent actions;
}
