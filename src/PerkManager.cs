using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remembers which perks were bought, by the perkId each station holds, so a perk is sold once.
/// </summary>
public class PerkManager : MonoBehaviour
{
    public static PerkManager Instance { get; private set; }

    private HashSet<string> ownedPerks = new HashSet<string>();

    void Awake()
    {
        // A second copy destroys itself, so every station asks the same list.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public bool HasPerk(string perkId)
    {
        return ownedPerks.Contains(perkId);
    }

    public void AddPerk(string perkId)
    {
        // Adding an owned perk again changes nothing.
        ownedPerks.Add(perkId);
    }
}
