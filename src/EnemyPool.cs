/*
 * Keeps named queues of pre-instantiated, inactive GameObjects, built in Awake from the Inspector
 * list and handed out by tag. SpawnFromPool dequeues an object, or instantiates a new one when the
 * queue is empty, then places and activates it. ReEnqueue deactivates an object and queues it
 * again. Objects for tags containing DeadBody get a DeadBodyAutoReturn carrying that tag.
 * SpawnPreSpawnEffect draws from the PreSpawnEffect queue and passes the position to the effect's
 * Play.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyPool : MonoBehaviour
{
    public static EnemyPool Instance;

    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public List<Pool> pools;
    private Dictionary<string, Queue<GameObject>> poolDictionary;

    void Awake()
    {
        // Each Awake overwrites Instance, so with several EnemyPools the last one to wake is the
        // one other scripts reach.
        Instance = this;
        poolDictionary = new Dictionary<string, Queue<GameObject>>();

        foreach (Pool pool in pools)
        {
            Queue<GameObject> objectPool = new Queue<GameObject>();

            for (int i = 0; i < pool.size; i++)
            {
                GameObject obj = Instantiate(pool.prefab);
                obj.SetActive(false);
                
                // If this is a DeadBody pool, add DeadBodyAutoReturn component
                if (pool.tag.Contains("DeadBody"))
                {
                    DeadBodyAutoReturn autoReturn = obj.GetComponent<DeadBodyAutoReturn>();
                    if (autoReturn == null)
                    {
                        autoReturn = obj.AddComponent<DeadBodyAutoReturn>();
                    }
                    // Records the pool tag on the component; auto-grown objects in SpawnFromPool
                    // get the same tag.
                    autoReturn.poolTag = pool.tag;
                }
                
                objectPool.Enqueue(obj);
            }

            // Dictionary.Add throws on a repeated key, so every entry in pools needs a distinct
            // tag.
            poolDictionary.Add(pool.tag, objectPool);
        }
    }

    public GameObject SpawnFromPool(string tag, Vector3 position, Quaternion rotation)
    {
        if (!poolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("EnemyPool: No pool found for tag " + tag);
            return null;
        }

        Queue<GameObject> pool = poolDictionary[tag];

        GameObject obj;
        if (pool.Count == 0)
        {
            // Auto-grow pool if empty
            Pool poolDef = pools.Find(p => p.tag == tag);
            // Growth uses the first pool definition with this tag. The new object is not enqueued
            // here and joins the queue only when ReEnqueue is called for it.
            if (poolDef == null || poolDef.prefab == null)
            {
                Debug.LogError("EnemyPool: No prefab configured for tag " + tag);
                return null;
            }

            obj = Instantiate(poolDef.prefab);
            // Add autoreturn for DeadBody tags
            if (tag.Contains("DeadBody"))
            {
                DeadBodyAutoReturn autoReturn = obj.GetComponent<DeadBodyAutoReturn>();
                if (autoReturn == null)
                {
                    autoReturn = obj.AddComponent<DeadBodyAutoReturn>();
                }
                autoReturn.poolTag = tag;
            }

            Debug.Log("EnemyPool: Dynamically grew pool for tag " + tag);
        }
        else
        {
            obj = pool.Dequeue();
        }

        obj.transform.position = position;
        obj.transform.rotation = rotation;
        // Position and rotation are set before activation, so OnEnable handlers on the object
        // already see the spawn pose.
        obj.SetActive(true);

        return obj;
    }
    
    public void ReEnqueue(string tag, GameObject obj)
    {
        // An object returned under an unknown tag is left as it is, neither deactivated nor
        // queued.
        if (!poolDictionary.ContainsKey(tag)) return;

        obj.SetActive(false);
        poolDictionary[tag].Enqueue(obj);
    }
    
    public GameObject SpawnPreSpawnEffect(Vector3 position)
    {
        if (!poolDictionary.ContainsKey("PreSpawnEffect"))
        {
            Debug.LogWarning("No PreSpawnEffect pool found!");
            return null;
        }
        
        Queue<GameObject> pool = poolDictionary["PreSpawnEffect"];
        GameObject obj;
        if (pool.Count == 0)
        {
            // Auto-grow
            Pool poolDef = pools.Find(p => p.tag == "PreSpawnEffect");
            if (poolDef != null && poolDef.prefab != null)
            {
                obj = Instantiate(poolDef.prefab);
                Debug.Log("EnemyPool: Grew PreSpawnEffect pool");
            }
            else
            {
                return null;
            }
        }
        else
        {
            obj = pool.Dequeue();
        }

        // Unlike SpawnFromPool, no transform is set here: the object activates wherever it last
        // was, and PreSpawnEffect.Play receives the position. An auto-grown effect is not added to
        // any queue here.
        obj.SetActive(true);
        PreSpawnEffect eff = obj.GetComponent<PreSpawnEffect>();
        if (eff != null)
        {
            eff.Play(position);
        }

        return obj;
    }
}
