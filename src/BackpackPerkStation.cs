using UnityEngine;
using TMPro;

/// <summary>
/// Perk station that grants the backpack ammo perk (BackpackPerk).
/// Player walks into this station, presses E to buy if they can afford it.
/// Once purchased, the prompt responds with "Already Purchased."
/// Hooks into Shooting.ApplyBackpackPerk().
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class BackpackPerkStation : MonoBehaviour
{
    [Header("Pricing")]
    public float perkPrice = 3500f;

    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;

    [Header("Perk Settings")]
    public string perkId = "BackpackPerk";

    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    private Bank playerBank;
    private Shooting shooting;
    private bool playerInRange = false;

    void Start()
    {
        // Bank must be on the Player-tagged object itself, while Shooting may be on a child.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerBank = player.GetComponent<Bank>();
            shooting = player.GetComponentInChildren<Shooting>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInRange = true;
        UpdatePrompt();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInRange = false;
        PromptManager.Instance.Hide();
    }

    void Update()
    {
        // If Bank or Shooting was not found at Start, E presses at this station are ignored.
        if (!playerInRange || playerBank == null || shooting == null)
            return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryPurchasePerk();
        }
    }

    /// <summary>
    /// Called when player presses E and is in range.
    /// Deducts money and applies perk if affordable.
    /// If already purchased, does nothing.
    /// </summary>
    private void TryPurchasePerk()
    {
        // If the player already has this perk, do nothing.
        if (PerkManager.Instance.HasPerk(perkId))
        {
            // HasPerk is the only guard against a second purchase. An owned perk makes later
            // presses do nothing and cost nothing.
            return;
        }

        // If broke, show "Not enough money"
        if (playerBank.currentBank < perkPrice)
        {
            // Money is checked before any is taken, so a refused purchase leaves the bank
            // unchanged.
            PromptManager.Instance.Show("Not Enough Money");
            return;
        }

        // Otherwise, proceed with purchase
        playerBank.currentBank -= perkPrice;

        // Play purchase sound
        if (purchaseClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(
                purchaseClip,
                transform.position,
                purchaseVolume,
                purchasePitchVariation
            );
        }

        // Apply ammo bonus
        shooting.ApplyBackpackPerk();

        // Mark as purchased in PerkManager
        PerkManager.Instance.AddPerk(perkId);
        UpdatePrompt();
    }

    /// <summary>
    /// Shows "Press E to buy…" if not yet owned, or "Already Purchased" if purchased.
    /// (No need to check affordability here; TryPurchasePerk displays "Not enough money.")
    /// </summary>
    private void UpdatePrompt()
    {
        if (PerkManager.Instance.HasPerk(perkId))
        {
            PromptManager.Instance.Show("Backpack Perk Already Purchased");
        }
        else
        {
            // The price uses default float formatting, so the default shows as 3500.
            PromptManager.Instance.Show($"Press E to buy Backpack Perk - ${perkPrice}");
        }
    }
}
