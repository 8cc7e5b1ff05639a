/*
 * Keeps per-prefab pools of reusable GameObjects and hands them out as timed effects. GetObject
 * takes a free instance from any pool built from the same prefab, and otherwise opens a new pool.
 * The CreateEffect overloads then parent and place the instance and arm its PoolingObject timer. A
 * coroutine started in OnEnable ticks every pooled object's timer at real-time intervals, then
 * drops destroyed entries and any pool whose container object is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pooler : MonoBehaviour
{
    /// <summary>
    /// Capacity given to each pool created here, overriding the Pool class's own default of 10.
    /// </summary>
    public int DefaultMaxSize = 20;

    private List<Pool> pools = new List<Pool>();   
   
    /// <summary>
    /// Real-time seconds between ticks, and also the amount subtracted from every timer on each
    /// tick. A timer of 2 therefore expires on the seventh tick, at about 2.1 s.
    /// </summary>
    private float update_cooldown = 0.3f;

    private static Pooler instance;
    public static Pooler Instance => instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroys only this component, not its GameObject, so Instance keeps pointing at the
            // first Pooler.
            Destroy(this);
        }
    }

    private void OnEnable()
    {
       StartCoroutine(TimersControl());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator TimersControl()
    {
        while (true)
        {
            // WaitForSecondsRealtime ignores Time.timeScale, so effects still expire while the
            // game is paused.
            yield return new WaitForSecondsRealtime(update_cooldown);

            foreach (var pool in pools)
            {
                foreach (var o in pool.objects)
                {
                    if (o != null)
                    {
                        o.CheckTimer(update_cooldown);
                    }
                }
            }

            yield return new WaitForEndOfFrame();

            CheckEmptyPools();
        }
    }

    private void CheckEmptyPools()
    {
        var removeLst = new List<Pool>();
        for (int i = 0; i < pools.Count; i++)
        {
            pools[i].ClearNullReferences();
            // A pool is dropped only once its container GameObject has been destroyed. Empty pools
            // whose container still exists are kept.
            if (pools[i].poolContainer == null)
            {
                removeLst.Add(pools[i]);
            }
        }
        for (int i = 0; i < removeLst.Count; i++)
        {
            pools.Remove(removeLst[i]);
        }
    }

    public PoolingObject GetObject(GameObject prefab)
    {
        // When every matching pool is full, a further pool for the same prefab is created, so the
        // total number of instances can exceed DefaultMaxSize.
        var freeObject = FreePoolsObject(prefab);
        if (freeObject == null)
        {
            Pool pool = new Pool(prefab, DefaultMaxSize);
            pools.Add(pool);
            return pool.GetFreeObject(prefab);
        }
        return freeObject;
    }

    /// <summary>
    /// Fills the first live pool for this prefab, or a new pool, with inactive free instances up to
    /// its MaxSize.
    /// </summary>
    internal void InitializePool(GameObject prefab)
    {
        foreach (var pool in pools)
        {
            if (pool.poolContainer != null)
            {
                if (pool.originalRefPrefab == prefab)
                {                    
                    pool.FullGenerate(prefab);
                    return;
                }
            }
        }
        var newPool = new Pool(prefab, DefaultMaxSize);
        newPool.FullGenerate(prefab);
        pools.Add(newPool);
    }

    public GameObject CreateEffect(GameObject prefab, Vector3 _position, Transform _parent=null, float _lifetime = 2)
    {
        if (prefab == null)
            return null;
        var obj = GetObject(prefab);
        // The default null parent moves the instance to the scene root.
        obj.gameObject.transform.SetParent(_parent);
        obj.gameObject.transform.position = _position;
        // After _lifetime seconds any ParticleSystem is stopped, and half a second later the
        // object is disabled and returned under its pool. A lifetime of 0 disables it at once.
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    public GameObject CreateEffect(GameObject prefab, Vector3 _position, Quaternion _rotation, Transform _parent=null, float _lifetime = 2)
    {
        if (prefab == null)
            return null;
        var obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        obj.gameObject.transform.position = _position;
        obj.gameObject.transform.rotation = _rotation;
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    /// <summary>
    /// Position and rotation are left as they were, taken from the prefab or from the instance's
    /// last use.
    /// </summary>
    public GameObject CreateEffect(GameObject prefab, float _lifetime = 2, Transform _parent=null)
    {
        if (prefab == null)
            return null;
        var obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    public GameObject CreateEffect(GameObject prefab, Vector3 pos, float _lifetime = 2)
    {
        if (prefab == null)
            return null;
        var obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(null);
        obj.gameObject.transform.position = pos;
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    /// <summary>
    /// Snaps the instance to the parent's origin and orientation, unlike the world-space overloads.
    /// </summary>
    public GameObject CreateEffectLocal(GameObject prefab, Transform _parent, float _lifetime = 2)
    {
        if (prefab == null)
            return null;

        var obj = GetObject(prefab);
        obj.gameObject.transform.SetParent(_parent);
        obj.gameObject.transform.localPosition = Vector3.zero;
        obj.gameObject.transform.localEulerAngles = Vector3.zero;
        obj.OffByTimerEffect(_lifetime);
        return obj.gameObject;
    }

    /// <summary>
    /// Returns the first free instance from any live pool built from this prefab. A full pool
    /// yields null, and the search moves on to the next pool.
    /// </summary>
    private PoolingObject FreePoolsObject(GameObject prefab)
    {
        foreach (var pool in pools)
        {
            if (pool.poolContainer != null)
            {
                if (pool.originalRefPrefab == prefab)
                {
                    var freeObject = pool.GetFreeObject(prefab);
                    if (freeObject != null)
                    {
                        
                        return freeObject;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Holds one prefab's instances. objects contains every instance, FreedObject those available
    /// to hand out, and poolContainer is the parent they return to. The container's name adds the
    /// prefab's instance ID so that pools of prefabs with the same name stay distinct.
    /// </summary>
    public class Pool
    {
        public GameObject originalRefPrefab;
        public GameObject poolContainer;
        public int MaxSize = 10;
        public HashSet<PoolingObject> objects = new HashSet<PoolingObject>();
        public List<PoolingObject> FreedObject = new List<PoolingObject>();

        public Pool(GameObject prefab, int _MaxSize)
        {
            originalRefPrefab = prefab;
            MaxSize = _MaxSize;

            poolContainer = new GameObject();
            poolContainer.name = "Pool_" + originalRefPrefab.name + "_" + originalRefPrefab.GetInstanceID();
        }

        public void ClearNullReferences()
        {
            // Destroyed entries are collected first because a HashSet cannot be modified during
            // foreach.
            var destroyLst = new List<PoolingObject>();

            foreach (var po in objects)
            {
                if (po == null)
                {
                    destroyLst.Add(po);
                }
            }

            for (int i = 0; i < FreedObject.Count; i++)
            {
                if (FreedObject[i] == null)
                {
                    // Decrementing i after RemoveAt re-checks the element that shifted into this
                    // slot.
                    FreedObject.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < destroyLst.Count; i++)
            {
                objects.Remove(destroyLst[i]);
            }
        }

        /// <summary>
        /// Destroys every instance but leaves poolContainer alive, so the Pooler keeps this pool
        /// and refills it on demand.
        /// </summary>
        public void ClearPool()
        {
            foreach (var po in objects)
            {
                if (po != null)
                {
                    Destroy(po.gameObject);
                }
            }

            FreedObject.Clear();
            objects.Clear();
        }

        public void FullGenerate(GameObject prefab)
        {
            if (originalRefPrefab != prefab)
            {
                originalRefPrefab = prefab;
            }
            for (int i = 0; i < MaxSize; i++)
            {
                PreGenerateObject(prefab);
            }
        }

        private PoolingObject PreGenerateObject(GameObject prefab)
        {
            if (objects.Count == MaxSize)
            {
                return null;
            }

            var obj = Instantiate(prefab);
            // Pre-generated instances start hidden and free. GenerateObject instead leaves its
            // instances active and marks them taken.
            obj.SetActive(false);
            obj.transform.parent = poolContainer.transform;
            obj.transform.localScale = prefab.transform.localScale;

            // The PoolingObject points back to this pool, which its OnDisable uses to rejoin
            // FreedObject.
            var newComponent = obj.AddComponent<PoolingObject>();
            newComponent.free = true;
            newComponent.MyPool = this;
            newComponent.poolParent = this.poolContainer.transform;
            objects.Add(newComponent);
            FreedObject.Add(newComponent);

            return newComponent;
        }

        private PoolingObject GenerateObject(GameObject prefab)
        {
            if (objects.Count == MaxSize)
            {
                return null;
            }
            var obj = Instantiate(prefab);
            obj.transform.parent = poolContainer.transform;
            obj.transform.localScale = prefab.transform.localScale;

            var newComponent = obj.AddComponent<PoolingObject>();
            newComponent.free = false;
            newComponent.MyPool = this;
            newComponent.poolParent = this.poolContainer.transform;
            objects.Add(newComponent);
            return newComponent;
        }

        public PoolingObject GetFreeObject(GameObject prefab)
        {
            // Only the prefab this pool was built from is served; any other prefab gets null.
            if (originalRefPrefab != prefab)
            {
                return null;
            }
            if (FreedObject.Count > 0)
            {                
                for(int i = 0; i < FreedObject.Count; i++)
                {
                    var o = FreedObject[i];

                    // Destroyed entries are skipped here and removed later by ClearNullReferences;
                    // one still active under a parent that was put away is still in use.
                    if (o != null && !o.gameObject.activeSelf)
                    {
                        o.gameObject.SetActive(true);
                        o.free = false;
                        FreedObject.RemoveAt(i);
                        return o;
                    }
                }
            }
            // With no reusable entry, a new active instance is made, or null is returned if the
            // pool already holds MaxSize objects.
            var attempt = GenerateObject(prefab);
            if (attempt == null)
            {
                return null;
            }
            attempt.free = false;
            attempt.gameObject.SetActive(true);
            return attempt;
        }
    }
}
