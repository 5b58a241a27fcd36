using UnityEngine;

/// <summary>
/// Marks a window's "PlayerCol" child, the collider Repair turns on once all boards are gone.
/// </summary>
public class PlayerCol : MonoBehaviour
{
}

// The scripts import AI_Logic with `using AI_Logic;`; nothing is declared in it.
namespace AI_Logic
{
}
