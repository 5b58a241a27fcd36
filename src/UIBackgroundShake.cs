/*
 * Drifts a UI element around its starting anchored position with Perlin noise, easing toward each
 * frame's noisy target.
 */
using UnityEngine;

public class UIBackgroundShake : MonoBehaviour
{
    public float amplitude = 10f;
    public float frequency = 1.5f;
    public float smoothness = 5f;

    private RectTransform rect;
    private Vector2 originalPos;
    private Vector2 targetPos;

    void Start()
    {
        rect = GetComponent<RectTransform>();
        originalPos = rect.anchoredPosition;
        targetPos = originalPos;
    }

    void Update()
    {
        // Subtracting 0.5 centers the roughly 0-to-1 noise. With amplitude 10, each axis offset
        // stays near -5 to 5.
        float offsetX = (Mathf.PerlinNoise(Time.time * frequency, 0f) - 0.5f) * amplitude;
        float offsetY = (Mathf.PerlinNoise(0f, Time.time * frequency) - 0.5f) * amplitude;

        targetPos = originalPos + new Vector2(offsetX, offsetY);

        // Each frame it covers deltaTime * smoothness of the remaining gap, e.g. 0.016 * 5 = 8%.
        rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, targetPos, Time.deltaTime * smoothness);
    }
}
