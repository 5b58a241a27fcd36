using UnityEngine;

/// <summary>
/// Moves each child up and down on a travelling sine wave around the local position it had at
/// start.
/// </summary>
public class RollingWaveChain : MonoBehaviour
{
    [Header("Wave Settings")]
    public float waveSpeed = 1.5f;           // How fast the wave travels
    public float waveHeight = 0.8f;          // Max vertical displacement
    public float waveFrequency = 1.5f;       // Higher = more spread out waves across chain
    public float spacingPerSegment = 1f;     // X-spacing between each segment (auto-detected if parented normally)

    [Header("Polish")]
    public bool enableSubtleTilt = true;
    public float maxTiltAngle = 15f;         // Subtle lean in wave direction

    public AnimationCurve waveShape = AnimationCurve.EaseInOut(0f, -1f, 1f, 1f); // Optional smoothing control

    private Transform[] segments;
    private Vector3[] originalPositions;

    void Start()
    {
        // Children are captured once; children added later are not animated.
        segments = new Transform[transform.childCount];
        originalPositions = new Vector3[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            segments[i] = child;
            originalPositions[i] = child.localPosition;
        }

        // Auto-detect X spacing if children are evenly spaced
        if (segments.Length >= 2)
        {
            float detected = Mathf.Abs(segments[1].localPosition.x - segments[0].localPosition.x);
            // Spacing is taken from the first two children; gaps of 0.1 or less keep the Inspector
            // value.
            if (detected > 0.1f) spacingPerSegment = detected;
        }
    }

    void Update()
    {
        float timeOffset = Time.time * waveSpeed;

        for (int i = 0; i < segments.Length; i++)
        {
            // Wave phase based on segment index + time
            float phase = (i * spacingPerSegment * waveFrequency + timeOffset) * Mathf.PI * 2f;
            float sine = Mathf.Sin(phase);

            // Optional: smooth using curve (feels nicer)
            float normalized = (sine + 1f) / 2f; // 0 → 1
            // The curve is read on 0 to 1 and maps it to -1 to 1, so the offset stays in
            // ±waveHeight and dips below rest where the sine is negative.
            float curved = waveShape.Evaluate(normalized) * waveHeight;

            // Apply vertical offset
            Vector3 newPos = originalPositions[i];
            newPos.y += curved;
            segments[i].localPosition = newPos;

            // Optional subtle rotation in pull direction
            if (enableSubtleTilt)
            {
                // Tilt follows the raw sine, so at most ±maxTiltAngle degrees.
                float tilt = sine * maxTiltAngle;
                segments[i].localRotation = Quaternion.Euler(0f, 0f, tilt);
            }
            else
            {
                segments[i].localRotation = Quaternion.identity;
            }
        }
    }
}
