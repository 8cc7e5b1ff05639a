/*
 * Every updateAlertTime seconds, checks all active noise sources. It keeps in currentTargets those
 * whose tag is listed in tags and whose sphere reaches within maxDistance. It invokes alertEvent
 * when a source enters that set, or on each check while the source stays there if repeatAlert is
 * on. Human.NoiseAlert copies CurrentTargets from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NoiseDetector : MonoBehaviour
{
    public List<string> tags = new List<string>();

    public float maxDistance = 2f;

    public bool repeatAlert;

    public float updateAlertTime = 0.5f;

    private float alert_timer;
    
    public UnityEvent alertEvent;

    [SerializeField]
    private List<NoiseSource> currentTargets = new List<NoiseSource>();

    public List<NoiseSource> CurrentTargets
    {
        get
        {
            return currentTargets;
        }
    }

    void Start()
    {
        // The timer starts full, so the first Update checks at once.
        alert_timer = updateAlertTime;
    }

    void Update()
    {
        if (alert_timer >= updateAlertTime)
        {
            CheckAlert();
            alert_timer = 0;
        }
        else
        {
            alert_timer += Time.deltaTime;
        }
    }
    void CheckAlert()
    {
        List<NoiseSource> all_noise = NoiseSource.all;

        // Walks backwards, so removing an entry does not skip the next one.
        for (int i = currentTargets.Count - 1; i >= 0; i--)
        {
            if (!currentTargets[i].isActiveAndEnabled && currentTargets.Contains(currentTargets[i]))
            {
                currentTargets.Remove(currentTargets[i]);
            }
        }

        for (int i = 0; i < all_noise.Count; i++)
        {
            // The test uses the point of the source's noise sphere nearest this detector (the
            // detector itself when inside it), so it fires once the detector is within radius plus
            // maxDistance of the source.
            if (InZone(Vector3.MoveTowards(all_noise[i].transform.position, transform.position, all_noise[i].radius)) && tags.Contains(all_noise[i].alertTag))
            {
                if (currentTargets.Contains(all_noise[i]))
                {
                    if (repeatAlert)
                    {
                        NoiseAlert();
                    }
                }
                else 
                {
                    currentTargets.Add(all_noise[i]);
                    NoiseAlert();
                }
            }
            else
            {
                // A source that leaves the zone is dropped without an event.
                if (currentTargets.Contains(all_noise[i]))
                    currentTargets.Remove(all_noise[i]);
            }
        }
    }

    bool InZone(Vector3 pos) 
    {
        // Strict test: with a source radius of 10 and maxDistance 2, a detector 11.9 units from
        // the source alerts and one 12 units away does not.
        if (Vector3.SqrMagnitude(pos - transform.position) < maxDistance * maxDistance) 
        {
            return true;
        }

        return false;
    }

    void NoiseAlert()
    {
        alertEvent?.Invoke();
    }

    void OnDisable()
    {
        // Cleared so that, once the detector is enabled again, sources still in range count as new
        // and alert again.
        currentTargets.Clear();
    }
}
