using UnityEngine;

/// <summary>
/// Optional helper. Attach to enemies that will be returned to pool on death.
/// Ensures the single bullet disables the correct enemy root for re-enqueue.
/// </summary>
public class EnemyPooledInfo : MonoBehaviour
{
    // Which pool tag this enemy came from. Set by spawner when spawning.
    public string enemyPoolTag;

    // Which corpse pool tag this enemy should spawn on death (if any).
    public string deadBodyPoolTag;
}
