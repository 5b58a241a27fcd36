/*
 * Keeps TargetManager's barrier list in step with whether this barrier is enabled.
 */
using UnityEngine;
using AI_Logic;

public class BarrierRegister : MonoBehaviour
{
    void OnEnable()
    {
        TargetManager.RegisterBarrier(transform);
    }

    void OnDisable()
    {
        TargetManager.UnregisterBarrier(transform);
    }
}
