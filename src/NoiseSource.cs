/*
 * Keeps a static registry of enabled sources that noise detectors scan, adding each source on
 * enable and removing it on disable, and shows its effect object only while the source is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoiseSource : MonoBehaviour
{
    //Static
    public static List<NoiseSource> all = new List<NoiseSource>();

    //Class
    public string alertTag;

    /// <summary>
    /// A detector senses this source within this radius plus the detector's own maxDistance.
    /// </summary>
    public float radius = 10;

    public GameObject noiseFX; 

    void OnEnable()
    {
        if (!all.Contains(this))
        {
            all.Add(this);
        }
        
        if (noiseFX != null)
        {
            noiseFX.SetActive(true);
        }
    }
    void OnDisable()
    {
        if (all.Contains(this))
        {
            all.Remove(this);
        }

        if (noiseFX != null)
        {
            noiseFX.SetActive(false);
        }
    }
}
