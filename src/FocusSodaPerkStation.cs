/*
 * Sells a one-time perk at a trigger zone. While the player is inside, pressing E takes the price
 * from the player's Bank, applies the focus effect through the main camera's CameraFollow and
 * records perkId with PerkManager; if the perk is already owned, nothing happens. Entering the
 * zone and each purchase refresh the shared prompt, and leaving hides it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class FocusSodaPerkStation : MonoBehaviour
{
    [Header("Pricing")]
    public float perkPrice = 2000f;

    [Header("Perk Settings")]
    public string perkId = "FocusSodaPerk";

    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;
    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    private Bank playerBank;
    private CameraFollow cameraFollow;
    private bool playerInRange;

    /// <summary>
    /// The Bank and CameraFollow are looked up only once. If either is missing, Update ignores the
    /// E key for the lifetime of this station.
    /// </summary>
    void Start()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerBank = player.GetComponent<Bank>();
        }

        cameraFollow = Camera.main.GetComponent<CameraFollow>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInRange = true;
        UpdatePrompt();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInRange = false;
        PromptManager.Instance.Hide();
    }

    void Update()
    {
        if (!playerInRange || playerBank == null || cameraFollow == null)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryPurchasePerk();
        }
    }

    void TryPurchasePerk()
    {
        // Owning the perk makes E do nothing, and the prompt is left as it was.
        if (PerkManager.Instance.HasPerk(perkId))
        {
            return;
        }

        // The price check is strict. With 1999 in the bank and a price of 2000 the purchase is
        // refused; with exactly 2000 it goes through and leaves 0.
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
        cameraFollow.ApplyFocusSodaPerk();
        PerkManager.Instance.AddPerk(perkId);
        // Refreshing after AddPerk switches the prompt to the already-purchased text while the
        // player is still standing in the zone.
        UpdatePrompt();
    }

    void UpdatePrompt()
    {
        if (PerkManager.Instance.HasPerk(perkId))
        {
            PromptManager.Instance.Show("Focus Soda Already Purchased");
            return;
        }

        PromptManager.Instance.Show($"Press E to buy Focus Soda - ${perkPrice}");
    }
}
