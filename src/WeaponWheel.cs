/*
 * Keeps an ordered list of the weapons the player has unlocked. Each frame it lets the arrow keys
 * or mouse wheel step an index through that list, then shows the matching character sprite, sets
 * the matching shoot flag and updates the UI icon. Touching a WeaponPickup that is not a buy
 * station unlocks its weapon and adds ammo through Shooting. Holding Space or the right mouse
 * button replaces the weapon sprite with a grab or stab sprite. The stab also enables hitbox
 * colliders, and the running one is gated by the player's sprint and stamina state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class WeaponWheel : MonoBehaviour
{
    public enum WeaponType
    {
        None = 0,
        Handgun = 1,
        Submac = 2,
        Shotgun = 3,
        Reaper = 4
    }

    [Header("Player Reference")]
    [SerializeField] private GameObject player;

    [Header("Components")]
    [SerializeField] private PlayerPhysics playerPhysics;
    [SerializeField] private Shooting shooting;

    [Header("Sprites")]
    [SerializeField] private SpriteRenderer idleSR;
    [SerializeField] private SpriteRenderer handgunSR;
    [SerializeField] private SpriteRenderer submacSR;
    [SerializeField] private SpriteRenderer shotgunSR;
    [SerializeField] private SpriteRenderer reaperSR;
    [SerializeField] private SpriteRenderer grabSR;
    [SerializeField] private SpriteRenderer stabSR;

    [Header("Colliders")]
    [SerializeField] private BoxCollider2D stabCollider;
    [SerializeField] private BoxCollider2D stabRunCollider;

    [Header("Weapons")]
    public bool handgunUnlocked = false;
    public bool submacgunUnlocked = false;
    public bool shotgunUnlocked = false;
    public bool reaperUnlocked = false;

    /// <summary>
    /// The shoot flags are cleared at the start of every Update, and at most one is set again, only
    /// on frames with no grab or stab override; UnlockWeapon can also set one between frames.
    /// </summary>
    public bool shootHandgun;
    public bool shootSubmac;
    public bool shootShotgun;
    public bool shootReaper;

    /// <summary>
    /// Index into unlockedWeapons, kept in range by the wrap-around arithmetic in Update; it stays
    /// 0 while the list is empty.
    /// </summary>
    private int weapSelect = 0;

    // List of unlocked weapons so weapSelect can cycle dynamically
    private List<WeaponType> unlockedWeapons = new List<WeaponType>();

    [Header("UI Weapon Icon")]
    [SerializeField] private Image weaponIconUI;

    [Header("UI Sprites")]
    [SerializeField] private Sprite noneSprite;
    [SerializeField] private Sprite handgunSprite;
    [SerializeField] private Sprite submacSprite;
    [SerializeField] private Sprite shotgunSprite;
    [SerializeField] private Sprite reaperSprite;

    private void Start()
    {
        // Auto-find references
        if (player != null)
        {
            // When a player object is assigned, these lookups replace any inspector values, and
            // they become null if the player lacks the component.
            playerPhysics = player.GetComponent<PlayerPhysics>();
            shooting = player.GetComponent<Shooting>();
        }

        // Scene lookups by object name only fill fields left unassigned; the stab sprite and the
        // stab collider come from the same object.
        if (idleSR == null)
            idleSR = GameObject.Find("maincharidle")?.GetComponent<SpriteRenderer>();
        if (handgunSR == null)
            handgunSR = GameObject.Find("maincharhandgun")?.GetComponent<SpriteRenderer>();
        if (submacSR == null)
            submacSR = GameObject.Find("maincharsubmac")?.GetComponent<SpriteRenderer>();
        if (shotgunSR == null)
            shotgunSR = GameObject.Find("maincharshotgun")?.GetComponent<SpriteRenderer>();
        if (reaperSR == null)
            reaperSR = GameObject.Find("maincharMD2reaper")?.GetComponent<SpriteRenderer>();
        if (grabSR == null)
            grabSR = GameObject.Find("mainchar1ao")?.GetComponent<SpriteRenderer>();
        if (stabSR == null)
            stabSR = GameObject.Find("maincharstab")?.GetComponent<SpriteRenderer>();

        if (stabCollider == null)
            stabCollider = GameObject.Find("maincharstab")?.GetComponent<BoxCollider2D>();
        if (stabRunCollider == null)
            stabRunCollider = GameObject.Find("StabRun")?.GetComponent<BoxCollider2D>();

        // Starts in the idle pose with both stab hitboxes off and the empty-slot icon, matching an
        // empty unlock list.
        DisableAllSprites();

        if (idleSR != null) idleSR.enabled = true;
        if (stabCollider != null) stabCollider.enabled = false;
        if (stabRunCollider != null) stabRunCollider.enabled = false;

        // Initialize UI for idle (no weapon)
        UpdateWeaponUI(WeaponType.None);
    }

    /// <summary>
    /// Maps the pickup's own enum to this one case by case; any value not listed yields None, which
    /// UnlockWeapon then ignores.
    /// </summary>
    public WeaponType ConvertFromPickup(WeaponPickup.WeaponType pickupType)
    {
        switch (pickupType)
        {
            case WeaponPickup.WeaponType.Handgun: return WeaponType.Handgun;
            case WeaponPickup.WeaponType.Submac: return WeaponType.Submac;
            case WeaponPickup.WeaponType.Shotgun: return WeaponType.Shotgun;
            case WeaponPickup.WeaponType.Reaper: return WeaponType.Reaper;
        }

        return WeaponType.None;
    }

    // Called when player picks up a weapon
    // If selectImmediately = true, weapon becomes active instantly
    public void UnlockWeapon(WeaponType type, bool selectImmediately = false)
    {
        // Only the first unlock of a type appends it to unlockedWeapons, so repeat pickups leave
        // the list and the selection unchanged; None matches no case and does nothing.
        bool isNewWeapon = false;

        switch (type)
        {
            case WeaponType.Handgun:
                if (!handgunUnlocked) { handgunUnlocked = true; isNewWeapon = true; }
                break;
            case WeaponType.Submac:
                if (!submacgunUnlocked) { submacgunUnlocked = true; isNewWeapon = true; }
                break;
            case WeaponType.Shotgun:
                if (!shotgunUnlocked) { shotgunUnlocked = true; isNewWeapon = true; }
                break;
            case WeaponType.Reaper:
                if (!reaperUnlocked) { reaperUnlocked = true; isNewWeapon = true; }
                break;
        }

        if (isNewWeapon)
        {
            unlockedWeapons.Add(type);

            if (selectImmediately)
            {
                // The new weapon is the list's last entry, so pointing weapSelect there keeps
                // Update showing it on later frames; for example, with Handgun and Shotgun already
                // unlocked, a new Reaper gets index 2.
                weapSelect = unlockedWeapons.Count - 1;

                // Sprite, flag and icon are set here so the weapon appears at once rather than on
                // the next Update.
                shootHandgun = shootSubmac = shootShotgun = shootReaper = false;

                DisableAllSprites();

                switch (type)
                {
                    case WeaponType.Handgun:
                        if (handgunSR != null) { handgunSR.enabled = true; }
                        shootHandgun = true;
                        break;
                    case WeaponType.Submac:
                        if (submacSR != null) { submacSR.enabled = true; }
                        shootSubmac = true;
                        break;
                    case WeaponType.Shotgun:
                        if (shotgunSR != null) { shotgunSR.enabled = true; }
                        shootShotgun = true;
                        break;
                    case WeaponType.Reaper:
                        if (reaperSR != null) { reaperSR.enabled = true; }
                        shootReaper = true;
                        break;
                }

                UpdateWeaponUI(type);
            }
        }
    }

    private void Update()
    {
        // Flags are reset first so a weapon fires only on frames where it is shown with no
        // override below.
        shootHandgun = shootSubmac = shootShotgun = shootReaper = false;

        int count = unlockedWeapons.Count;
        // With no weapons, modulo 1 keeps weapSelect at 0 and avoids a division by zero.
        int mod = (count > 0) ? count : 1;

        // Right increments
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            weapSelect = (weapSelect + 1) % mod;
        }

        // Left decrements
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Adding mod before the modulo keeps the result non-negative: with three weapons and
            // weapSelect 0, (0 - 1 + 3) % 3 = 2, wrapping to the last weapon.
            weapSelect = (weapSelect - 1 + mod) % mod;
        }

        // Mouse wheel cycles weapons: up increments, down decrements
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        // Arrow keys and the wheel are checked independently, so using both in one frame moves the
        // selection twice or cancels out.
        if (wheel > 0f)
        {
            weapSelect = (weapSelect + 1) % mod;
        }
        else if (wheel < 0f)
        {
            weapSelect = (weapSelect - 1 + mod) % mod;
        }

        bool overrideActive = false;

        // Show grab sprite while Space is held
        if (Input.GetKey(KeyCode.Space))
        {
            DisableAllSprites();
            if (grabSR != null) { grabSR.enabled = true; }
            overrideActive = true;
        }
        // Show stab sprite (and enable appropriate colliders) while the right mouse button is held
        if (Input.GetMouseButton(1) && playerPhysics != null)
        {
            DisableAllSprites();
            if (stabSR != null) { stabSR.enabled = true; }

            if (stabCollider != null) { stabCollider.enabled = true; }

            // The running hitbox is on only while the player sprints forward; the checks below
            // turn it back off when stamina is empty.
            if (stabRunCollider != null) { stabRunCollider.enabled = playerPhysics.isSprintingForward; }

            overrideActive = true;
        }

        // When right mouse button is released, disable the stab colliders immediately so they don't stay active through sprint transitions
        if (Input.GetMouseButtonUp(1))
        {
            // On the release frame the button no longer counts as held, so nothing above
            // re-enables these colliders this frame.
            if (stabCollider != null) stabCollider.enabled = false;
            if (stabRunCollider != null) stabRunCollider.enabled = false;
        }

        // Ensure StabRun runtime collider also obeys stamina-empty: if the player's physics reports staminaEmpty, disable StabRun
        if (playerPhysics != null)
        {
            if (playerPhysics.staminaEmpty)
            {
                if (stabRunCollider != null) stabRunCollider.enabled = false;
            }

            // If RMB is held but not allowed to sprint, keep StabRun disabled
            if (playerPhysics.isSprintingForward == false && stabRunCollider != null && Input.GetMouseButton(1))
            {
                stabRunCollider.enabled = false;
            }
        }

        // With no override, every sprite is cleared and one is re-enabled for the selected weapon,
        // or the idle sprite when nothing is unlocked.
        if (!overrideActive)
        {
            DisableAllSprites();

            WeaponType current = GetWeaponAt(weapSelect);

            // Update the UI icon to reflect the currently selected weapon
            UpdateWeaponUI(current);

            switch (current)
            {
                case WeaponType.None:
                    if (idleSR != null) idleSR.enabled = true;
                    break;

                case WeaponType.Handgun:
                    if (handgunSR != null) { handgunSR.enabled = true; }
                    shootHandgun = true;
                    break;

                case WeaponType.Submac:
                    if (submacSR != null) { submacSR.enabled = true; }
                    shootSubmac = true;
                    break;

                case WeaponType.Shotgun:
                    if (shotgunSR != null) { shotgunSR.enabled = true; }
                    shootShotgun = true;
                    break;

                case WeaponType.Reaper:
                    if (reaperSR != null) { reaperSR.enabled = true; }
                    shootReaper = true;
                    break;
            }
        }
    }

    private WeaponType GetWeaponAt(int index)
    {
        // Callers pass weapSelect, which Update keeps within 0 to Count - 1.
        if (unlockedWeapons.Count == 0)
            return WeaponType.None; // no sprite

        return unlockedWeapons[index];
    }

    /// <summary>
    /// Only sprite renderers are touched; the stab colliders are managed separately in Start and
    /// Update.
    /// </summary>
    private void DisableAllSprites()
    {
        if (idleSR != null) idleSR.enabled = false;
        if (handgunSR != null) handgunSR.enabled = false;
        if (submacSR != null) submacSR.enabled = false;
        if (shotgunSR != null) shotgunSR.enabled = false;
        if (reaperSR != null) reaperSR.enabled = false;
        if (grabSR != null) grabSR.enabled = false;
        if (stabSR != null) stabSR.enabled = false;
    }

    private void UpdateWeaponUI(WeaponType type)
    {
        // With no icon Image assigned, UI updates are skipped; None and any unlisted value show
        // noneSprite.
        if (weaponIconUI == null) return;

        switch (type)
        {
            case WeaponType.Handgun:
                weaponIconUI.sprite = handgunSprite;
                break;
            case WeaponType.Submac:
                weaponIconUI.sprite = submacSprite;
                break;
            case WeaponType.Shotgun:
                weaponIconUI.sprite = shotgunSprite;
                break;
            case WeaponType.Reaper:
                weaponIconUI.sprite = reaperSprite;
                break;
            default:
                weaponIconUI.sprite = noneSprite;
                break;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        WeaponPickup pickup = collision.collider.GetComponent<WeaponPickup>();
        // Buy-station pickups are ignored here and are not destroyed.
        if (pickup == null || pickup.isBuyStation) return;

        WeaponWheel.WeaponType wwType = ConvertFromPickup(pickup.weaponType);

        // Unlock the weapon
        UnlockWeapon(wwType, false);

        // Ammo is added on every pickup, even for a weapon already unlocked; the unlock above
        // passes false, so the new weapon is not selected.
        switch (pickup.weaponType)
        {
            case WeaponPickup.WeaponType.Handgun:
                shooting.AddReserveAmmo(true); // isHandgun = true
                break;
            case WeaponPickup.WeaponType.Submac:
                shooting.AddReserveAmmo(false); // isHandgun = false
                break;
            case WeaponPickup.WeaponType.Shotgun:
                shooting.AddShotgunAmmo();
                break;
            case WeaponPickup.WeaponType.Reaper:
                shooting.AddReaperAmmo();
                break;
        }

        // Destroy box
        Destroy(collision.collider.gameObject);
    }
}
