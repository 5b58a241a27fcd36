using UnityEngine;
using TMPro;   // We use TMP for prompts

/// <summary>
/// A perk station that permanently upgrades the player's damage by a configured factor.
/// Price is multiplied each time it's purchased. Shows a prompt via PromptManager.
/// 
/// Hooks into GlobalDamageManager, which holds the global damage multiplier.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class DamagePerkStation : MonoBehaviour
{
    public float currentPrice;

    [Header("Pricing")]
    public float startingPrice = 250f;
    public float priceMultiplier = 2f;

    [Header("Upgrade")]
    public float damageUpgradeFactor = 1.25f; // e.g. adds +25% damage globally

    /// <summary>
    /// {0} receives the rounded price. Literal braces must be doubled, or string.Format throws.
    /// </summary>
    [Header("Prompt Format")]
    public string promptFormat = "Press E to buy Damage+25% for {0}";

    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;

    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    private Bank playerBank;
    private bool playerInRange = false;

    void Start()
    {
        // Each station tracks its own price, starting again from startingPrice whenever Start
        // runs.
        currentPrice = startingPrice;
        // Cache the player's Bank
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            // Bank must be on the Player-tagged object itself.
            playerBank = player.GetComponent<Bank>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = true;
            UpdatePrompt();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = false;
            PromptManager.Instance.Hide();
        }
    }

    void Update()
    {
        // Without a Bank, presses are ignored, though entering the trigger still shows the prompt.
        if (!playerInRange || playerBank == null) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryPurchaseUpgrade();
        }
    }

    /// <summary>
    /// Each purchase multiplies the price; with the defaults it goes 250, 500, 1000, 2000.
    /// </summary>
    private void TryPurchaseUpgrade()
    {
        if (playerBank.currentBank >= currentPrice)
        {
            // Deduct money
            playerBank.currentBank -= currentPrice;
            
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

            // Apply global damage perk
            // We call ApplyUpgradeMultiplier(damageUpgradeFactor) once per purchase
            GlobalDamageManager.Instance.ApplyUpgradeMultiplier(damageUpgradeFactor);

            // Raise the price for next purchase
            currentPrice *= priceMultiplier;

            // Update prompt to reflect new cost
            UpdatePrompt();
        }
        // If not enough money, do nothing (prompt still shows the current price).
    }

    /// <summary>
    /// The displayed price is rounded with halves going to even, e.g. 562.5 shows as 562.
    /// </summary>
    private void UpdatePrompt()
    {
        // Format the text with the current price
        string text = string.Format(promptFormat, Mathf.RoundToInt(currentPrice));
        PromptManager.Instance.Show(text);
    }
}
