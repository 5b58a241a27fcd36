using System.Collections.Generic;
using UnityEngine;

public class PickupPool : MonoBehaviour
{
    public static PickupPool Instance;

    [SerializeField] private GameObject pickupPrefab;
    [SerializeField] private int poolSize = 10;

    private List<GameObject> pool = new List<GameObject>();

    private void Awake()
    {
        // A second pool destroys its own object before filling, so only the first instance holds
        // pickups.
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
            GameObject pickup = Instantiate(pickupPrefab);
            pickup.SetActive(false);
            pool.Add(pickup);
        }
    }

    public GameObject GetPickup(Vector3 position)
    {
        foreach (GameObject pickup in pool)
        {
            // A picked-up wood deactivates itself, which is what frees it here.
            if (!pickup.activeInHierarchy)
            {
                pickup.transform.position = position;
                pickup.SetActive(true);
                return pickup;
            }
        }

        // When every pickup is out, the pool grows by one. It never shrinks.
        GameObject newPickup = Instantiate(pickupPrefab, position, Quaternion.identity);
        pool.Add(newPickup);
        return newPickup;
    }
}
