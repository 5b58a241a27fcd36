/*
 * Sells a weapon or its ammo at a WeaponPickup flagged as a buy station: entering the trigger
 * shows a prompt, and pressing E in range charges the player's Bank and either unlocks the weapon
 * on the WeaponWheel or refills its ammo through Shooting. The weapon's unlocked and ammo-full
 * state decides both the price and the prompt text, and the prompt is rebuilt after each purchase.
 * Player components are found once in Start from the Player-tagged object.
 */
using UnityEngine;

public class BuyStation : MonoBehaviour
{
    private WeaponPickup pickup;
    private Bank bank;
    private WeaponWheel weaponWheel;
    private Shooting shooting;
    private bool playerInRange = false;

    [Header("Audio (assign in Inspector)")]
    public AudioClip purchaseClip;
    public float purchaseVolume = 1f;
    public float purchasePitchVariation = 0.05f;

    void Start()
    {
        pickup = GetComponent<WeaponPickup>();
        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            bank = player.GetComponentInChildren<Bank>();
            weaponWheel = player.GetComponentInChildren<WeaponWheel>();
            shooting = player.GetComponentInChildren<Shooting>();
        }
    }

    void Update()
    {
        // GetKeyDown fires once per press, so holding E buys only once.
        if (playerInRange && Input.GetKeyDown(KeyCode.E))
        {
            TryPurchase();
        }
    }

    private void TryPurchase()
    {
        // Stops silently when this pickup is not a buy station or a player component was not found
        // in Start.
        if (pickup == null || !pickup.isBuyStation) return;
        if (bank == null || weaponWheel == null || shooting == null) return;

        bool unlocked = false;
        bool ammoFull = false;

        // Reads the state of the one weapon type this station sells; UpdatePromptText repeats the
        // same lookup.
        switch (pickup.weaponType)
        {
            case WeaponPickup.WeaponType.Handgun:
                unlocked = weaponWheel.handgunUnlocked;
                ammoFull = shooting.IsHandgunFull();
                break;
            case WeaponPickup.WeaponType.Submac:
                unlocked = weaponWheel.submacgunUnlocked;
                ammoFull = shooting.IsSubmacFull();
                break;
            case WeaponPickup.WeaponType.Shotgun:
                unlocked = weaponWheel.shotgunUnlocked;
                ammoFull = shooting.IsShotgunFull();
                break;
        }

        // Example: a locked weapon costs weaponPrice; once unlocked, every later purchase costs
        // ammoPrice.
        float price = unlocked ? pickup.ammoPrice : pickup.weaponPrice;

        // Checked before money, so a full weapon shows Ammo Full even when the player could not
        // afford ammo.
        if (unlocked && ammoFull)
        {
            PromptManager.Instance.Show("Ammo Full");
            return;
        }

        if (bank.currentBank < price)
        {
            PromptManager.Instance.Show("Not Enough Money");
            return;
        }

        // Deduct money
        bank.currentBank -= price;

        // Play purchase clip
        if (purchaseClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(
                purchaseClip,
                transform.position,
                purchaseVolume,
                purchasePitchVariation
            );
        }

        // A newly unlocked weapon also gets full ammo, so both branches end in a refill.
        if (!unlocked)
        {
            // convert the pickup.weaponType to WeaponWheel.WeaponType
            WeaponWheel.WeaponType convertedType = weaponWheel.ConvertFromPickup(pickup.weaponType);
            weaponWheel.UnlockWeapon(convertedType, true);

            switch (pickup.weaponType)
            {
                case WeaponPickup.WeaponType.Handgun:
                    shooting.RefillHandgunAmmo();
                    break;
                case WeaponPickup.WeaponType.Submac:
                    shooting.RefillSubmacAmmo();
                    break;
                case WeaponPickup.WeaponType.Shotgun:
                    shooting.RefillShotgunAmmo();
                    break;
            }
        }
        else
        {
            switch (pickup.weaponType)
            {
                case WeaponPickup.WeaponType.Handgun:
                    shooting.RefillHandgunAmmo();
                    break;
                case WeaponPickup.WeaponType.Submac:
                    shooting.RefillSubmacAmmo();
                    break;
                case WeaponPickup.WeaponType.Shotgun:
                    shooting.RefillShotgunAmmo();
                    break;
            }
        }
        // Rebuilds the prompt so a just-bought weapon now shows its ammo price or Ammo Full.
        UpdatePromptText();
    }

    private void UpdatePromptText()
    {
        if (pickup == null) return;

        bool unlocked = false;
        bool ammoFull = false;

        switch (pickup.weaponType)
        {
            case WeaponPickup.WeaponType.Handgun:
                unlocked = weaponWheel.handgunUnlocked;
                ammoFull = shooting.IsHandgunFull();
                break;
            case WeaponPickup.WeaponType.Submac:
                unlocked = weaponWheel.submacgunUnlocked;
                ammoFull = shooting.IsSubmacFull();
                break;
            case WeaponPickup.WeaponType.Shotgun:
                unlocked = weaponWheel.shotgunUnlocked;
                ammoFull = shooting.IsShotgunFull();
                break;
        }

        // Same order as TryPurchase: locked first, then full ammo, then the ammo offer.
        if (!unlocked)
        {
            PromptManager.Instance.Show($"Press E to Buy {pickup.weaponType} - ${pickup.weaponPrice}");
        }
        else if (ammoFull)
        {
            PromptManager.Instance.Show("Ammo Full");
        }
        else
        {
            PromptManager.Instance.Show($"Press E to Buy Ammo - ${pickup.ammoPrice}");
        }
    }

    /// <summary>
    /// Only Player-tagged colliders set playerInRange; without it the E key is ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = true;
            UpdatePromptText();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = false;
            // Leaving hides the shared prompt, including any Not Enough Money message.
            PromptManager.Instance.Hide();
        }
    }
}
