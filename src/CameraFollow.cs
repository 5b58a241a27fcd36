/*
 * Follows a target with SmoothDamp and zooms by changing the PixelPerfectCamera's assetsPPU:
 * ApplyFocusSodaPerk sets a lower target that Update eases toward, while TriggerDeathZoom runs a
 * coroutine that drives PPU to deathZoomMultiplier times the default and blocks the perk easing
 * until it finishes.
 */
using UnityEngine;
using UnityEngine.U2D;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] private Transform target;        // The object to follow
    private Vector3 offset = new Vector3(0, 0, -10); // Camera offset
    private float smoothTime = 0.25f;                // Smooth follow time
    private Vector3 velocity = Vector3.zero;

    private int defaultPPU;
    private float targetPPU;
    private float currentPPU;

    private PixelPerfectCamera ppc;
    private Camera cam;

    [Header("Death Zoom")]
    [SerializeField] private float deathZoomMultiplier = 2f;

    private bool isDeathZooming = false;

    void Start()
    {
        cam = GetComponent<Camera>();
        ppc = GetComponent<PixelPerfectCamera>();
        // The starting assetsPPU is the reference for both zooms, so a PixelPerfectCamera must be
        // on this object.
        defaultPPU = ppc.assetsPPU;
        currentPPU = defaultPPU;
        targetPPU = defaultPPU;
    }

    void Update()
    {
        // Follow logic
        Vector3 desiredPos = target.position + offset;
        transform.position = Vector3.SmoothDamp(transform.position, desiredPos, ref velocity, smoothTime);

        // Perk zoom
        if (!isDeathZooming && Mathf.Abs(currentPPU - targetPPU) > 0.01f)
        {
            // Exponential ease: each frame closes about 2·deltaTime of the remaining gap, e.g. 32
            // toward 16 moves about 0.5 at 60 fps, stopping once within 0.01.
            currentPPU = Mathf.Lerp(currentPPU, targetPPU, Time.deltaTime * 2f);
            ppc.assetsPPU = Mathf.RoundToInt(currentPPU);
        }
    }

    public void ApplyFocusSodaPerk()
    {
        // Halve the PPU so more of the world fits on screen
        targetPPU = defaultPPU * 0.5f;
    }

    public void TriggerDeathZoom(float duration)
    {
        if (isDeathZooming) return;
        StartCoroutine(DeathZoomRoutine(duration));
    }

    private System.Collections.IEnumerator DeathZoomRoutine(float duration)
    {
        isDeathZooming = true;

        float startPPU = currentPPU;
        float deathTargetPPU = defaultPPU * deathZoomMultiplier;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            // Unscaled time keeps the zoom running even when Time.timeScale is zero.
            elapsed += Time.unscaledDeltaTime;
            float t = elapsed / duration;
            // t can pass 1 on the last step; Mathf.Lerp clamps it, and the assignment after the
            // loop sets the exact target, which also covers a zero duration.
            currentPPU = Mathf.Lerp(startPPU, deathTargetPPU, t);
            ppc.assetsPPU = Mathf.RoundToInt(currentPPU);
            yield return null;
        }

        // After zoom ends, player is dead, so no need to restore PPU
        currentPPU = deathTargetPPU;
        ppc.assetsPPU = Mathf.RoundToInt(currentPPU);

        isDeathZooming = false;
    }
}
