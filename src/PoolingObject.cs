/*
 * Marks a pooled instance and drives its delayed on/off actions. The Pooler calls CheckTimer at a
 * fixed interval. When the countdown set by OffByTimer, OffByTimerEffect or OnByTimer reaches
 * zero, the stored action runs.
 */
using UnityEngine;

public class PoolingObject : MonoBehaviour
{
    [HideInInspector] public bool free;

    [HideInInspector] public Transform poolParent;

    float timer = 0;

    delegate bool ResetTimerAction();
    /// <summary>
    /// Only one action is pending at a time, and each timer call replaces any earlier action and
    /// its countdown.
    /// </summary>
    ResetTimerAction timerAction = null;
    public Pooler.Pool MyPool;

    bool dontAddToFreed;

    /// <summary>
    /// If the object is already inactive, no OnDisable fires, so the flag stays set until a later
    /// deactivation consumes it.
    /// </summary>
    public void DisableNoFree()
    {
        dontAddToFreed = true;
        gameObject.SetActive(false);
        free = false;
    }

    private void Awake()
    {
        
    }

    /// <summary>
    /// Each deactivation returns this object to its pool's free list, once, unless DisableNoFree
    /// asked otherwise. Put away with its parent it stays active itself, and the pool hands it out
    /// only once it is turned off.
    /// </summary>
    private void OnDisable()
    {
        free = true;
        StopAllCoroutines();
        if (!dontAddToFreed)
        {
            if (MyPool != null && !MyPool.FreedObject.Contains(this))
            {
                MyPool.FreedObject.Add(this);
            }
        }
        else
        {
            dontAddToFreed = false;
        }
    }

    public void CheckTimer(float deltaTime)
    {
        if (timerAction != null)
        {
            timer -= deltaTime;
            if (timer <= 0)
            {
                // An action that returns false stays armed, which lets it chain a next step by
                // setting timer and timerAction itself.
                if (timerAction())
                {
                    timerAction = null;
                }
            }
        }
    }

    public void OffByTimer(float time = 0)
    {
        // Only a time of exactly 0 acts immediately. A negative time is armed and fires on the
        // next tick.
        if (time == 0)
        {
            FastDisable();
        }
        else
        {
            timer = time;
            timerAction = FastDisable;
        }
    }

    bool OffByTimerEffect_Action()
    {
        ParticleSystem ps;
        if (gameObject.TryGetComponent(out ps))
        {
            ps.Stop();
        }
        // Second stage: emission has stopped, and the object is disabled half a second later, so
        // particles already emitted keep playing until then.
        timer = .5f;
        timerAction = FastDisable;
        return false;
    }

    private bool FastDisable()
    {
        // Deactivating first fires OnDisable, which frees the instance before it is moved back
        // under the pool container.
        gameObject.SetActive(false);
        gameObject.transform.SetParent(poolParent);
        return true;
    }

    public void OffByTimerEffect(float time = 0)
    {
        if (time == 0)
        {
            FastDisable();
        }
        else
        {
            timer = time;
            timerAction = OffByTimerEffect_Action;
        }
    }

    public void OnByTimer(float time = 0)
    {
        if (time == 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            timer = time;
            timerAction = On_Action;
        }
    }

    bool On_Action()
    {
        gameObject.SetActive(true);
        return true;
    }
}
