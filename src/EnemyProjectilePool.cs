/*
 * Maintains one queue of inactive slime-ball projectiles, filled with poolSize instances in Awake.
 * Spawn dequeues one, creating an extra instance first when the queue is empty, then places and
 * activates it. Return deactivates an object and queues it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyProjectilePool : MonoBehaviour
{
    public static EnemyProjectilePool Instance;

    [Header("SlimeBall Pool Settings")]
    public GameObject slimeBallPrefab;
    public int poolSize = 30;

    private Queue<GameObject> pool;

    void Awake()
    {
        Instance = this;
        pool = new Queue<GameObject>();

        for (int i = 0; i < poolSize; i++)
        {
            GameObject obj = Instantiate(slimeBallPrefab);
            obj.SetActive(false);
            pool.Enqueue(obj);
        }
    }

    public GameObject Spawn(Vector3 position, Quaternion rotation)
    {
        // The grown instance goes through the queue like the others, so one dequeue path serves
        // both cases.
        if (pool.Count == 0)
        {
            // Grow pool dynamically
            GameObject extra = Instantiate(slimeBallPrefab);
            extra.SetActive(false);
            pool.Enqueue(extra);
        }

        GameObject obj = pool.Dequeue();
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);

        return obj;
    }

    public void Return(GameObject obj)
    {
        obj.SetActive(false);
        pool.Enqueue(obj);
    }
}
