/*
 * Sells a one-time perk from a trigger zone: Start caches the Bank and PlayerHealth of the object
 * tagged "Player", and entering or leaving the trigger sets playerInRange and shows or hides the
 * prompt. Update accepts the E key only while in range and both components were found. A purchase
 * checks PerkManager, deducts perkPrice, plays the clip through EnemyAudioManager when both exist,
 * applies the effect, records the perk, then refreshes the prompt.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class RegenStewPerkStation : MonoBehaviour
{
    [Header("Perk Settings")]
    public string perkId = "RegenStewPerk";

    [Header("Pricing")]
    public float perkPrice = 2500f;

    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;
    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    /// <summary>
    /// Looked up once in Start; if no player existed then, these stay null and Update never allows
    /// a purchase.
    /// </summary>
    private Bank playerBank;
    private PlayerHealth playerHealth;
    private bool playerInRange;

    private void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerBank = player.GetComponent<Bank>();
            playerHealth = player.GetComponent<PlayerHealth>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;
        playerInRange = true;
        UpdatePrompt();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;
        playerInRange = false;
        PromptManager.Instance.Hide();
    }

    private void Update()
    {
        if (!playerInRange || playerBank == null || playerHealth == null) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryPurchasePerk();
        }
    }

    private void TryPurchasePerk()
    {
        // An owned perk returns silently, so the prompt keeps its "Already Purchased" text.
        if (PerkManager.Instance.HasPerk(perkId)) return;

        // Strict comparison: a balance exactly equal to the price buys it, e.g. 2500 leaves 0.
        if (playerBank.currentBank < perkPrice)
        {
            PromptManager.Instance.Show("Not Enough Money");
            return;
        }

        playerBank.currentBank -= perkPrice;

        if (purchaseClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(
                purchaseClip,
                transform.position,
                purchaseVolume,
                purchasePitchVariation
            );
        }

        playerHealth.ApplyRegenStewPerk();
        // Recorded after the effect is applied, so the UpdatePrompt call below reports it as
        // purchased.
        PerkManager.Instance.AddPerk(perkId);
        UpdatePrompt();
    }

    private void UpdatePrompt()
    {
        if (PerkManager.Instance.HasPerk(perkId))
        {
            PromptManager.Instance.Show("Regen Stew Already Purchased");
            return;
        }

        // The "$" before the braces is a literal dollar sign, so 2500f shows as "$2500".
        PromptManager.Instance.Show($"Press E to buy Regen Stew - ${perkPrice}");
    }
}
