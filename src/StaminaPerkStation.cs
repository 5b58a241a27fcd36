/*
 * Sells a one-time stamina perk while the player stands inside this object's trigger collider.
 * Start looks up the player's Bank and PlayerPhysics once. Update listens for E only when both
 * were found and the player is in range. A purchase checks ownership, then funds, deducts the
 * price, plays a sound, applies the multipliers and records the perk id. After that the prompt
 * switches to the owned message.
 */
using UnityEngine;

/// <summary>
/// Sell station for the Stamina perk (see PerkManager). One-time purchase:
/// "Press E to buy Stamina Perk - $2500" while in range, then the
/// "already purchased" message once the perk is owned.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class StaminaPerkStation : MonoBehaviour
{
    [Header("Pricing")]
    public float perkPrice = 2500f;

    [Header("Perk Settings")]
    public string perkId = "StaminaPerk";
    /// <summary>
    /// Passed as-is to ApplyStaminaPerk together with the recharge multiplier.
    /// </summary>
    public float maxStaminaMultiplier = 5f;
    public float rechargeRateMultiplier = 5f;

    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;
    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    private Bank playerBank;
    private PlayerPhysics playerPhysics;
    private bool playerInRange;

    private void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerBank = player.GetComponent<Bank>();
            playerPhysics = player.GetComponent<PlayerPhysics>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) { return; }
        playerInRange = true;
        UpdatePrompt();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) { return; }
        playerInRange = false;
        PromptManager.Instance.Hide();
    }

    private void Update()
    {
        // If the player was not found at Start, both references stay null and the station ignores
        // input for good.
        if (!playerInRange || playerBank == null || playerPhysics == null) { return; }

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryPurchasePerk();
        }
    }

    private void TryPurchasePerk()
    {
        // An owned perk makes E do nothing, so it is never charged twice.
        if (PerkManager.Instance.HasPerk(perkId)) { return; }

        if (playerBank.currentBank < perkPrice)
        {
            PromptManager.Instance.Show("Not Enough Money");
            return;
        }

        playerBank.currentBank -= perkPrice;

        if (purchaseClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(purchaseClip, transform.position, purchaseVolume, purchasePitchVariation);
        }

        playerPhysics.ApplyStaminaPerk(maxStaminaMultiplier, rechargeRateMultiplier);
        PerkManager.Instance.AddPerk(perkId);
        // Refreshes the prompt so the purchased message shows while the player is still in range.
        UpdatePrompt();
    }

    private void UpdatePrompt()
    {
        if (PerkManager.Instance.HasPerk(perkId))
        {
            PromptManager.Instance.Show("Stamina Perk Already Purchased");
        }
        else
        {
            // The float price uses default formatting, e.g. 2500 shows as $2500.
            PromptManager.Instance.Show("Press E to buy Stamina Perk - $" + perkPrice);
        }
    }
}
