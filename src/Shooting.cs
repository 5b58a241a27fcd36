using UnityEngine;
using TMPro;

/// <summary>
/// Holds ammo for all four weapons. Only the weapon flagged as selected on WeaponWheel is shown and
/// reloaded, but all four fire checks run every frame.
/// </summary>
public class Shooting : MonoBehaviour
{
    [Header("Settings")]
    // Per-weapon fire rates (lower = faster firing)
    public float handgunFireRate = 0.2f;
    public float submacFireRate = 0.1f;
    public float shotgunFireRate = 0.8f;
    public float reaperFireRate = 0.12f;
    public float reloadTime = 3f;

    // Handgun magazine settings
    [Header("Ammo - Handgun")]
    public int magazineSize = 10;
    public int reserveMags = 5;

    // Submachine gun magazine settings
    [Header("Ammo - Submachine Gun")]
    public int submacMagazineSize = 30;
    public int submacReserveMags = 3;

    // Shotgun magazine settings
    [Header("Ammo - Shotgun")]
    public int shotgunMagazineSize = 8;              
    public int shotgunReserveMags = 12;     

    // Reaper magazine settings
    [Header("Ammo - Reaper")]
    public int reaperMagazineSize = 12;
    public int reaperReserveMags = 16;

    [Header("References")]
    public Transform bulletTransform;
    public TextMeshProUGUI ammoDisplay;
    public TextMeshProUGUI magDisplay;
    [SerializeField] private GameObject player;
    [SerializeField] private ObjectPool objectPool;
    /// <summary>
    /// One timer is shared by all weapons. After a shotgun shot, switching to the SMG allows a shot
    /// once 0.1 s has passed, not 0.8 s.
    /// </summary>
    private float fireTimer;
    private float reloadTimer;
    private bool isReloading;

    // Ammo tracking variables (each weapon reserve is separate)
    private int currentMag;
    private int reserveAmmo;
    private int currentSubmacMag;
    private int submacReserveAmmo;
    private int currentShotgunMag;
    private int shotgunReserveAmmo;
    private int currentReaperMag;
    private int reaperReserveAmmo;

    private WeaponWheel weaponWheel;

    [Header("Audio")]
    [SerializeField] private AudioSource shootingAudioSource;
    [SerializeField] private AudioSource reloadAudioSource;
    [SerializeField] private AudioClip handgunFireClip;
    [SerializeField] private AudioClip submacFireClip;
    [SerializeField] private AudioClip shotgunFireClip;
    [SerializeField] private AudioClip reaperFireClip;
    [SerializeField] private AudioClip handgunReloadClip;
    [SerializeField] private AudioClip submacReloadClip;
    [SerializeField] private AudioClip shotgunReloadClip;
    [SerializeField] private AudioClip reaperReloadClip;

    private void Awake()
    {
        weaponWheel = player.GetComponent<WeaponWheel>();
    }

    private void Start()
    {
        // Initialize ammo for starting weapon
        currentMag = magazineSize;
        // Reserve is stored as rounds, not magazines. Example: 10 rounds × 5 mags = 50.
        reserveAmmo = magazineSize * reserveMags;
        currentSubmacMag = submacMagazineSize;
        submacReserveAmmo = submacMagazineSize * submacReserveMags;
        currentShotgunMag = shotgunMagazineSize;
        shotgunReserveAmmo = shotgunMagazineSize * shotgunReserveMags;
        currentReaperMag = reaperMagazineSize;
        reaperReserveAmmo = reaperMagazineSize * reaperReserveMags;

        if (shootingAudioSource == null)
        {
            shootingAudioSource = GetComponent<AudioSource>();
            if (shootingAudioSource == null)
            {
                shootingAudioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        if (reloadAudioSource == null)
        {
            // A separate source is used so that Stop() on a reload never cuts off gunfire
            // one-shots. Its mixer, volume and bypass settings are copied so both sound alike.
            reloadAudioSource = gameObject.AddComponent<AudioSource>();

            if (shootingAudioSource != null)
            {
                reloadAudioSource.outputAudioMixerGroup = shootingAudioSource.outputAudioMixerGroup;
                reloadAudioSource.spatialBlend = shootingAudioSource.spatialBlend;
                reloadAudioSource.volume = shootingAudioSource.volume;
                reloadAudioSource.bypassEffects = shootingAudioSource.bypassEffects;
                reloadAudioSource.bypassListenerEffects = shootingAudioSource.bypassListenerEffects;
                reloadAudioSource.bypassReverbZones = shootingAudioSource.bypassReverbZones;
            }
        }
    }

    private void Update()
    {
        // HandleReload runs before HandleShooting, so a reload that finishes this frame allows a
        // shot in the same frame. The UI shows counts from before this frame's changes.
        UpdateUI();
        HandleReload();
        HandleShooting();
    }

    // Updates displayed weapon ammo info
    private void UpdateUI()
    {
        if (weaponWheel.shootHandgun)
        {
            ammoDisplay.text = $"{currentMag}";
            magDisplay.text = $"/{reserveAmmo}";
        }
        else if (weaponWheel.shootSubmac)
        {
            ammoDisplay.text = $"{currentSubmacMag}";
            magDisplay.text = $"/{submacReserveAmmo}";
        }
        else if (weaponWheel.shootShotgun)
        {
            ammoDisplay.text = $"{currentShotgunMag}";
            magDisplay.text = $"/{shotgunReserveAmmo}";
        }
        else if (weaponWheel.shootReaper)
        {
            ammoDisplay.text = $"{currentReaperMag}";
            magDisplay.text = $"/{reaperReserveAmmo}";
        }
    }

    // Handles reloading process
    private void HandleReload()
    {
        if (isReloading)
        {
            reloadTimer -= Time.deltaTime;
            // The magazine that gets filled belongs to whichever weapon is selected when the timer
            // runs out, not when R was pressed.
            if (reloadTimer <= 0f)
            {
                FinishReload();
            }
        }

        // R is ignored while a reload is running. It also does nothing when the held weapon's mag
        // is full or its reserve is empty.
        if (Input.GetKeyDown(KeyCode.R) && !isReloading)
        {
            // Only the mag you're actually holding should be reloadable
            bool canReload = (weaponWheel.shootHandgun && currentMag < magazineSize && reserveAmmo > 0) ||
                             (weaponWheel.shootSubmac && currentSubmacMag < submacMagazineSize && submacReserveAmmo > 0) ||
                             (weaponWheel.shootShotgun && currentShotgunMag < shotgunMagazineSize && shotgunReserveAmmo > 0) ||
                             (weaponWheel.shootReaper && currentReaperMag < reaperMagazineSize && reaperReserveAmmo > 0);
            if (canReload)
            {
                isReloading = true;
                reloadTimer = reloadTime;
                AudioClip clipToPlay = null;
                if (weaponWheel.shootHandgun)
                {
                    clipToPlay = handgunReloadClip;
                }
                else if (weaponWheel.shootSubmac)
                {
                    clipToPlay = submacReloadClip;
                }
                else if (weaponWheel.shootShotgun)
                {
                    clipToPlay = shotgunReloadClip;
                }
                else if (weaponWheel.shootReaper)
                {
                    clipToPlay = reaperReloadClip;
                }

                if (clipToPlay != null && reloadAudioSource != null)
                {
                    reloadAudioSource.Stop();
                    reloadAudioSource.clip = clipToPlay;

                    float playbackPitch = 1f;
                    // Guards against dividing by zero and against empty clips.
                    if (reloadTime > 0f && clipToPlay.length > 0f)
                    {
                        // Stretches the clip to fit the reload time. Example: a 1.5 s clip over 3
                        // s gives 0.5, clamped to 0.7. A 3.6 s clip over 2 s gives 1.8.
                        playbackPitch = clipToPlay.length / reloadTime;
                        playbackPitch = Mathf.Clamp(playbackPitch, 0.7f, 1.8f);
                    }

                    reloadAudioSource.pitch = playbackPitch;
                    reloadAudioSource.Play();
                }
            }
        }
    }

    // Finishes the reload and fills the magazine from reserve ammo.
    private void FinishReload()
    {
        isReloading = false;

        if (weaponWheel.shootHandgun)
        {
            // Never takes more than the reserve holds. Example: mag 10, loaded 3, reserve 4 → load
            // 4, ending at 7/0.
            int reload = Mathf.Min(magazineSize - currentMag, reserveAmmo);
            currentMag += reload;
            reserveAmmo -= reload;
        }
        else if (weaponWheel.shootSubmac)
        {
            int reload = Mathf.Min(submacMagazineSize - currentSubmacMag, submacReserveAmmo);
            currentSubmacMag += reload;
            submacReserveAmmo -= reload;
        }
        else if (weaponWheel.shootShotgun)
        {
            int reload = Mathf.Min(shotgunMagazineSize - currentShotgunMag, shotgunReserveAmmo);
            currentShotgunMag += reload;
            shotgunReserveAmmo -= reload;
        }
        else if (weaponWheel.shootReaper)
        {
            int reload = Mathf.Min(reaperMagazineSize - currentReaperMag, reaperReserveAmmo);
            currentReaperMag += reload;
            reaperReserveAmmo -= reload;
        }
    }

    // Handles shooting for each weapon type
    private void HandleShooting()
    {
        // Grows every frame and is reset only by a shot, so a long pause always allows the next
        // shot.
        fireTimer += Time.deltaTime;

        // Anti-backward-fire check so only forward shots are allowed (click must be forward)
        bool canFireForward = CanShootForward();

        // Handgun shooting (pistol): single pellet, click required each shot
        if (
            weaponWheel.shootHandgun &&
            weaponWheel.handgunUnlocked &&
            Input.GetMouseButtonDown(0) &&
            fireTimer >= handgunFireRate &&
            currentMag > 0 &&
            !isReloading &&
            canFireForward
        )
        {
            // Ammo is spent only after a bullet is spawned, and every check above must pass.
            ShootSingle();
            currentMag--;
            if (handgunFireClip != null && shootingAudioSource != null)
            {
                shootingAudioSource.PlayOneShot(handgunFireClip);
            }
            fireTimer = 0f;
        }

        // Submachine gun shooting: auto fire while holding left mouse button
        if (
            weaponWheel.shootSubmac &&
            weaponWheel.submacgunUnlocked &&
            Input.GetMouseButton(0) &&
            fireTimer >= submacFireRate &&
            currentSubmacMag > 0 &&
            !isReloading &&
            canFireForward
        )
        {
            ShootSingle();
            currentSubmacMag--;
            if (submacFireClip != null && shootingAudioSource != null)
            {
                shootingAudioSource.PlayOneShot(submacFireClip);
            }
            fireTimer = 0f;
        }

        // Shotgun shooting: click required each shot, fires 3 pellets in a spread
        if (
            weaponWheel.shootShotgun &&
            weaponWheel.shotgunUnlocked &&
            Input.GetMouseButtonDown(0) &&
            fireTimer >= shotgunFireRate &&
            currentShotgunMag > 0 &&
            !isReloading &&
            canFireForward
        )
        {
            // One shell from the mag fires three pellets.
            ShootShotgun();
            currentShotgunMag--;
            if (shotgunFireClip != null && shootingAudioSource != null)
            {
                shootingAudioSource.PlayOneShot(shotgunFireClip);
            }
            fireTimer = 0f;
        }

        // Reaper shooting: auto fire while holding left mouse button (like the SMG)
        if (
            weaponWheel.shootReaper &&
            weaponWheel.reaperUnlocked &&
            Input.GetMouseButton(0) &&
            fireTimer >= reaperFireRate &&
            currentReaperMag > 0 &&
            !isReloading &&
            canFireForward
        )
        {
            ShootReaper();
            currentReaperMag--;
            if (reaperFireClip != null && shootingAudioSource != null)
            {
                shootingAudioSource.PlayOneShot(reaperFireClip);
            }
            fireTimer = 0f;
        }
    }

    // Shoots a single pellet from the pool
    private void ShootSingle()
    {
        objectPool.SpawnFromPool("Bullet", bulletTransform.position, bulletTransform.rotation);
    }

    // Shoots a single reaper pellet ("ReaperBullet" pool tag)
    private void ShootReaper()
    {
        objectPool.SpawnFromPool("ReaperBullet", bulletTransform.position, bulletTransform.rotation);
    }

    // Shoots shotgun with 3 pellets in a spread pattern (center, left, right)
    private void ShootShotgun()
    {
        // Center pellet (straight)
        objectPool.SpawnFromPool("ShotgunShell", bulletTransform.position, bulletTransform.rotation);

        // Left pellet (-15 degrees in z axis)
        Quaternion leftRotation = bulletTransform.rotation * Quaternion.Euler(0, 0, -15f);
        // The offset is multiplied on the right, so it is applied in the muzzle's own frame and
        // follows its facing.
        objectPool.SpawnFromPool("ShotgunShell", bulletTransform.position, leftRotation);

        // Right pellet (+15 degrees in z axis)
        Quaternion rightRotation = bulletTransform.rotation * Quaternion.Euler(0, 0, 15f);
        objectPool.SpawnFromPool("ShotgunShell", bulletTransform.position, rightRotation);
    }

    [Header("Anti-Back-Shooting")]
    [Range(0f, 1f)]
    public float minForwardDot = 0.1f;

    // Checks if mouse aim is in front of player (player forward is transform.up)
    private bool CanShootForward()
    {
        // Relies on a camera tagged MainCamera. Only the XY plane is used.
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouseWorldPos.z = 0f;

        Vector2 toMouse = mouseWorldPos - transform.position;

        // Ignore shooting if aim is too close to player
        if (toMouse.magnitude < 0.05f)
        {
            return false;
        }

        float dot = Vector2.Dot(transform.up.normalized, toMouse.normalized);
        // The comparison is strict, so aim exactly at the threshold angle is refused.
        return dot > minForwardDot;
    }

    // ---- CURRENCY PERK SUPPORT ----

    // Refills handgun mag + reserve
    public void RefillHandgunAmmo()
    {
        currentMag = magazineSize;
        // Overwrites the reserve with the base amount, so any extra bought above it is not kept.
        reserveAmmo = magazineSize * reserveMags;
    }

    // Refills submachine mag + reserve
    public void RefillSubmacAmmo()
    {
        currentSubmacMag = submacMagazineSize;
        submacReserveAmmo = submacMagazineSize * submacReserveMags;
    }

    // Refills shotgun mag + reserve
    public void RefillShotgunAmmo()
    {
        currentShotgunMag = shotgunMagazineSize;
        shotgunReserveAmmo = shotgunMagazineSize * shotgunReserveMags;
    }

    // Refills reaper mag + reserve
    public void RefillReaperAmmo()
    {
        currentReaperMag = reaperMagazineSize;
        reaperReserveAmmo = reaperMagazineSize * reaperReserveMags;
    }

    // Fills every loaded mag and raises each reserve to at least its starting amount
    public void RefillAllToMaximumAmmo()
    {
        currentMag = magazineSize;
        currentSubmacMag = submacMagazineSize;
        currentShotgunMag = shotgunMagazineSize;
        currentReaperMag = reaperMagazineSize;
        // Max keeps any surplus reserve, and only tops up reserves that are below the base.
        reserveAmmo = Mathf.Max(reserveAmmo, magazineSize * reserveMags);
        submacReserveAmmo = Mathf.Max(submacReserveAmmo, submacMagazineSize * submacReserveMags);
        shotgunReserveAmmo = Mathf.Max(shotgunReserveAmmo, shotgunMagazineSize * shotgunReserveMags);
        reaperReserveAmmo = Mathf.Max(reaperReserveAmmo, reaperMagazineSize * reaperReserveMags);
    }

    // Checks if current handgun ammo is full
    public bool IsHandgunFull()
    {
        // Full means mag plus reserve at base or more. Example: 10 + 10×5 = 60. Surplus counts as
        // full. After the backpack perk the base uses the doubled mag size.
        int maxTotalAmmo = magazineSize + (magazineSize * reserveMags);
        return (currentMag + reserveAmmo) >= maxTotalAmmo;
    }

    // Checks if current submachine ammo is full
    public bool IsSubmacFull()
    {
        int maxTotalAmmo = submacMagazineSize + (submacMagazineSize * submacReserveMags);
        return (currentSubmacMag + submacReserveAmmo) >= maxTotalAmmo;
    }

    // Checks if current shotgun ammo is full
    public bool IsShotgunFull()
    {
        int maxTotalAmmo = shotgunMagazineSize + (shotgunMagazineSize * shotgunReserveMags);
        return (currentShotgunMag + shotgunReserveAmmo) >= maxTotalAmmo;
    }

    // Checks if current reaper ammo is full
    public bool IsReaperFull()
    {
        int maxTotalAmmo = reaperMagazineSize + (reaperMagazineSize * reaperReserveMags);
        return (currentReaperMag + reaperReserveAmmo) >= maxTotalAmmo;
    }

    // Adds 1 ammo magazine for handgun or submachine gun
    public void AddReserveAmmo(bool isHandgun)
    {
        // Refill exactly 1 mag's worth of ammo without adjusting current loaded mag
        if (isHandgun)
        {
            // False always means the submachine gun. Shotgun and Reaper use their own methods.
            reserveAmmo += magazineSize;
        }
        else
        {
            submacReserveAmmo += submacMagazineSize;
        }
    }

    // Adds 1 ammo magazine worth of shotgun shells to its reserve
    public void AddShotgunAmmo()
    {
        // Refill exactly 1 mag's worth of ammo without adjusting current loaded mag
        shotgunReserveAmmo += shotgunMagazineSize;
    }

    // Adds 1 ammo magazine worth of Reaper ammo to its reserve
    public void AddReaperAmmo()
    {
        // Refill exactly 1 mag's worth of ammo without adjusting current loaded mag
        reaperReserveAmmo += reaperMagazineSize;
    }

    // Scales every weapon's fire rate DOWN (faster firing) by the given multiplier
    public void ApplyFirepowerPerk(float multiplier)
    {
        // Divides each delay. Multiplier 2 turns the handgun's 0.2 s into 0.1 s. It must be above
        // 0, values below 1 slow firing, and repeat calls compound.
        handgunFireRate /= multiplier;
        submacFireRate /= multiplier;
        shotgunFireRate /= multiplier;
        reaperFireRate /= multiplier;
    }

    // Scales reload time DOWN (faster reload) by the given multiplier
    public void ApplyReloadSpeedPerk(float multiplier)
    {
        // Example: 3 s ÷ 1.5 = 2 s. A shorter reload also raises the reload clip's pitch, up to
        // the clamp.
        reloadTime /= multiplier;
    }

    // Doubles every weapon's mag size, triples every reserve and fills all loaded mags
    public void ApplyBackpackPerk()
    {
        // All mag sizes double
        magazineSize *= 2;
        submacMagazineSize *= 2;
        shotgunMagazineSize *= 2;
        reaperMagazineSize *= 2;

        // All weapons triple reserve ammo count
        reserveAmmo *= 3;
        submacReserveAmmo *= 3;
        shotgunReserveAmmo *= 3;
        reaperReserveAmmo *= 3;

        // Fill the loaded mags to their new sizes right away
        currentMag = magazineSize;
        currentSubmacMag = submacMagazineSize;
        currentShotgunMag = shotgunMagazineSize;
        currentReaperMag = reaperMagazineSize;
    }
}
