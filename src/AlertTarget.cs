/*
 * Keeps a static registry of enabled AlertTarget components, added in OnEnable and removed in
 * OnDisable, for detectors to scan; the extension copies the live, enabled entries of a list into
 * a new list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlertTarget : MonoBehaviour
{
    public static List<AlertTarget> all = new List<AlertTarget>();
    public Transform center;
    public string alertTag = "";

    private void OnEnable()
    {
        if (!all.Contains(this)) { all.Add(this); }
    }

    private void OnDisable()
    {
        if (all.Contains(this)) { all.Remove(this); }
    }

}

public static class AlertTargetExtension
{
    public static List<AlertTarget> ActiveList(this List<AlertTarget> list)
    { 
        List<AlertTarget> a = new List<AlertTarget>() { };
        for (int i = 0; i < list.Count; i++)
        {
            // Unity's overloaded null check also treats destroyed components as null.
            if (list[i] != null && list[i].enabled )
            {
                a.Add(list[i]);
            }
        }
        return a;
    }
}
