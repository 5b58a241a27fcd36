/*
 * Keeps shared static lists of player and barrier transforms. Awake empties both, so they hold
 * only transforms registered after it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetManager : MonoBehaviour
{
    public static List<Transform> Players = new List<Transform>();
    public static List<Transform> Barriers = new List<Transform>();

    void Awake()
    {
        Players.Clear();
        Barriers.Clear();
    }

    public static void RegisterPlayer(Transform t)
    {
        // Duplicates are ignored, so each transform appears once.
        if (!Players.Contains(t)) Players.Add(t);
    }

    public static void UnregisterPlayer(Transform t)
    {
        Players.Remove(t);
    }

    public static void RegisterBarrier(Transform t)
    {
        if (!Barriers.Contains(t)) Barriers.Add(t);
    }

    public static void UnregisterBarrier(Transform t)
    {
        Barriers.Remove(t);
    }
}
