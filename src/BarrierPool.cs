/*
 * Singleton pool of barrier objects: Awake keeps the first instance, destroys any duplicate, and
 * pre-creates poolSize inactive copies of the prefab; GetBarrier hands out the first inactive one
 * at the requested pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarrierPool : MonoBehaviour
{
    public static BarrierPool Instance;

    [SerializeField] private GameObject barrierPrefab;
    [SerializeField] private int poolSize = 50;

    private List<GameObject> pool = new List<GameObject>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        InitializePool();
    }

    private void InitializePool()
    {
        for (int i = 0; i < poolSize; i++)
        {
            GameObject barrier = Instantiate(barrierPrefab);
            barrier.SetActive(false);
            pool.Add(barrier);
        }
    }

    public GameObject GetBarrier(Vector3 position, Quaternion rotation)
    {
        // Linear scan where inactive means free, so whatever deactivates a barrier puts it back
        // into use here.
        foreach (GameObject barrier in pool)
        {
            if (!barrier.activeInHierarchy)
            {
                barrier.transform.position = position;
                barrier.transform.rotation = rotation;
                barrier.SetActive(true);
                return barrier;
            }
        }

        // When every pooled barrier is active the pool grows by one, so a request is never
        // refused.
        GameObject newBarrier = Instantiate(barrierPrefab, position, rotation);
        pool.Add(newBarrier);
        return newBarrier;
    }
}
