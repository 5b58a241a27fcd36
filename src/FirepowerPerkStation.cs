/*
 * Sells a one-time firepower perk at a trigger zone. Entering shows either a price prompt or an
 * already-purchased prompt, and pressing E while inside tries the purchase. A purchase requires
 * that PerkManager does not list perkId and that the player's Bank covers perkPrice. It then
 * deducts the price, plays a pooled sound, applies fireRateMultiplier to both fire rate and reload
 * speed on the player's Shooting, and records the perk.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class FirepowerPerkStation : MonoBehaviour
{
    [Header("Pricing")]
    public float perkPrice = 3000f;

    [Header("Perk Settings")]
    public string perkId = "FirepowerPerk";
    public float fireRateMultiplier = 2f;
    
    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;
    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    private Bank playerBank;
    private Shooting shooting;
    private bool playerInRange = false;

    private void Start()
    {
        // Bank is looked up only on the tagged object itself, while Shooting may be on a child. If
        // either is missing, Update ignores E.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerBank = player.GetComponent<Bank>();
            // Find Shooting in children (in case it's on a child component)
            shooting = player.GetComponentInChildren<Shooting>();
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
        if (!playerInRange || playerBank == null || shooting == null) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryPurchasePerk();
        }
    }

    private void TryPurchasePerk()
    {
        if (PerkManager.Instance.HasPerk(perkId))
        {
            return;
        }

        if (playerBank.currentBank < perkPrice)
        {
            // The shortfall message replaces the price prompt and stays until the player leaves or
            // buys.
            PromptManager.Instance.Show("Not Enough Money");
            return;
        }

        playerBank.currentBank -= perkPrice;
        
        // Play purchase sound from pool
        if (purchaseClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(purchaseClip, transform.position, purchaseVolume, purchasePitchVariation);
        }
        
        shooting.ApplyFirepowerPerk(fireRateMultiplier);
        shooting.ApplyReloadSpeedPerk(fireRateMultiplier);

        PerkManager.Instance.AddPerk(perkId);
        // Refreshes the prompt so it switches to the already-purchased text.
        UpdatePrompt();
    }

    private void UpdatePrompt()
    {
        if (PerkManager.Instance.HasPerk(perkId))
        {
            PromptManager.Instance.Show("Firepower Perk Already Purchased");
        }
        else
        {
            PromptManager.Instance.Show($"Press E to buy Firepower Perk - ${perkPrice}");
        }
    }
}
