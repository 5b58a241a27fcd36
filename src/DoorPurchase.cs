/*
 * Sells the opening of a door. While the player stands in the door's 2D trigger, a prompt with the
 * cost is shown every frame, and pressing E attempts the purchase. A successful purchase deducts
 * the cost from the Bank, plays a pooled unlock sound and hides the prompt. It then deactivates
 * the door object and asks the A* graph to rescan the area the door covered.
 */
using UnityEngine;

public class DoorPurchase : MonoBehaviour
{
    [Header("Audio (assign in Inspector)")]
    public AudioClip unlockClip;

    public float doorCost = 500f;
    public float unlockVolume = 1f;
    public float unlockPitchVariation = 0.05f;

    public Bank bank;

    /// <summary>
    /// Set and cleared only by the trigger callbacks for colliders tagged Player, and read by
    /// Update every frame.
    /// </summary>
    private bool playerInRange = false;

    void Update()
    {
        if (playerInRange)
        {
            PromptManager.Instance.Show($"Press E to Unlock [{doorCost}]");

            if (Input.GetKeyDown(KeyCode.E))
            {
                TryPurchase();
            }
        }
    }

    void TryPurchase()
    {
        // Nothing happens when funds are short: with doorCost 500 and 499 in the bank, E is
        // ignored and the prompt stays.
        if (bank.currentBank >= doorCost)
        {
            bank.currentBank -= doorCost;

            // Play unlock sound
            if (unlockClip != null && EnemyAudioManager.Instance != null)
            {
                EnemyAudioManager.Instance.PlaySound(unlockClip, transform.position, unlockVolume, unlockPitchVariation);
            }

            PromptManager.Instance.Hide();

            // Compute bounds that encompass all child geometry (both visual and physical)
            Bounds updateBounds = new Bounds(transform.position, Vector3.zero);
            
            // Encompass all renderers
            foreach (var rend in GetComponentsInChildren<Renderer>())
            {
                updateBounds.Encapsulate(rend.bounds);
            }

            // Encompass all colliders
            foreach (var col in GetComponentsInChildren<Collider2D>())
            {
                updateBounds.Encapsulate(col.bounds);
            }

            // Expand slightly to ensure neighboring nodes are also updated
            updateBounds.min -= new Vector3(1.0f, 1.0f, 0);
            // Padding is one unit on x and y only, with z left unchanged. For a door spanning x
            // 0..2, the rescanned region becomes -1..3.
            updateBounds.max += new Vector3(1.0f, 1.0f, 0);

            // Disable door and its grid node
            gameObject.SetActive(false);
            // The door is deactivated before the graph update is requested, so its colliders are
            // already gone when the rescan is asked for.
            if (AstarPath.active != null)
            {
                AstarPath.active.UpdateGraphs(updateBounds);
            }
            else
            {
                Debug.LogWarning("AstarPath not found in scene! Add an A* object with AstarPath component.");
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = false;
            // Leaving hides the prompt. Entering does not show it here, because Update shows it
            // again on every frame while the player is in range.
            PromptManager.Instance.Hide();
        }
    }
}
