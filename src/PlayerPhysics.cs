using UnityEngine;

/// <summary>
/// Moves the player's Rigidbody2D with WASD. Holding Shift while moving toward the facing
/// (transform.up, set by LookAtMouse) sprints and drains stamina; an empty bar blocks sprinting
/// until it has recharged to full.
/// </summary>
public class PlayerPhysics : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 5f;
    public float sprintSpeed = 8f;
    public float forwardThreshold = 0.5f; // how closely the movement must match the facing to sprint

    [Header("Stamina")]
    public float stamina = 100f;
    public float maxStamina = 100f;
    public float drainPerSecond = 25f;
    public float rechargePerSecond = 15f;

    [Header("State (read by WeaponWheel)")]
    public bool isSprintingForward = false;
    public bool staminaEmpty = false;

    private Rigidbody2D rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        Vector2 moveDir = Vector2.zero;
        if (Input.GetKey(KeyCode.W)) moveDir.y += 1f;
        if (Input.GetKey(KeyCode.S)) moveDir.y -= 1f;
        if (Input.GetKey(KeyCode.A)) moveDir.x -= 1f;
        if (Input.GetKey(KeyCode.D)) moveDir.x += 1f;
        // Normalized so diagonals are not faster than straight moves.
        moveDir = moveDir.normalized;

        // Standing still gives a dot of 0, so it never counts as sprinting.
        isSprintingForward = Input.GetKey(KeyCode.LeftShift)
            && !staminaEmpty
            && Vector2.Dot(moveDir, transform.up) > forwardThreshold;

        if (isSprintingForward)
        {
            stamina -= drainPerSecond * Time.deltaTime;
            if (stamina <= 0f)
            {
                stamina = 0f;
                staminaEmpty = true;
            }
        }
        else
        {
            stamina = Mathf.Min(maxStamina, stamina + rechargePerSecond * Time.deltaTime);
            // Sprinting is only allowed again once the bar is completely full.
            if (stamina >= maxStamina)
            {
                staminaEmpty = false;
            }
        }

        rb.velocity = moveDir * (isSprintingForward ? sprintSpeed : moveSpeed);
    }

    /// <summary>
    /// Both multipliers stack if called twice; the stations sell the perk once.
    /// </summary>
    public void ApplyStaminaPerk(float maxMultiplier, float rechargeMultiplier)
    {
        maxStamina *= maxMultiplier;
        rechargePerSecond *= rechargeMultiplier;
    }
}
