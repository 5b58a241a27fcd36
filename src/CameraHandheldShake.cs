/*
 * Adds a slow handheld wobble by easing the local position toward Perlin-noise offsets around the
 * position recorded in Start.
 */
using UnityEngine;

public class CameraHandheldShake : MonoBehaviour
{
    public float amplitude = 0.1f;
    public float frequency = 1.2f;
    public float smoothness = 5f;

    private Vector3 originalPos;
    private Vector3 targetPos;

    void Start()
    {
        originalPos = transform.localPosition;
        targetPos = originalPos;
    }

    void Update()
    {
        // Subtracting 0.5 centres the noise, giving offsets of roughly ±amplitude/2, about ±0.05
        // with the defaults.
        float x = (Mathf.PerlinNoise(Time.time * frequency, 0f) - 0.5f) * amplitude;
        float y = (Mathf.PerlinNoise(0f, Time.time * frequency) - 0.5f) * amplitude;

        targetPos = originalPos + new Vector3(x, y, 0f);

        // Smooth camera movement with lag
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, Time.deltaTime * smoothness);
    }
}
