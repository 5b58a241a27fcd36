/*
 * Rotates the object every frame so that its local up axis points at the mouse cursor in the world
 * plane.
 */
using UnityEngine;

public class LookAtMouse : MonoBehaviour
{
    [Header("Mouse Look Settings")]
    [SerializeField] float mouseDeadzone = 0.05f; // Smaller deadzone for subtle movements

    void Update()
    {
        faceMouse();
    }
    private void faceMouse()
    {
        Vector3 target = Input.mousePosition;
        Vector3 objectPos = Camera.main.ScreenToWorldPoint(target);
        objectPos.z = 0;

        Vector2 lookDir = new Vector2(objectPos.x - transform.position.x, objectPos.y - transform.position.y);
        // Below the deadzone the rotation is left as it is, which also avoids normalizing a
        // near-zero vector when the cursor sits on the object.
        if (lookDir.magnitude > mouseDeadzone)
        {
            transform.up = lookDir.normalized;
        }
    }
}
