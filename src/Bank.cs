/*
 * Holds the player's money and kill count, copies both into optional TextMeshPro labels every
 * frame, and applies a timed double-points multiplier that AddPoints reads and Update expires.
 */
using UnityEngine;
using TMPro;

public class Bank : MonoBehaviour
{
    public float currentBank = 1000f;  // Player's current money

    public TextMeshProUGUI bankroll;  // UI for money display

    [Header("Kill Counter")]
    public int killCount = 0;
    public TextMeshProUGUI killCounterText;

    private bool isDoublePointsActive = false;
    private float doublePointsEndTime;

    void Update()
    {
        if (bankroll != null)
            bankroll.text = currentBank.ToString();

        if (killCounterText != null)
            killCounterText.text = $"Kills: {killCount}";

        // Expiry is polled once per frame against Time.time, so the effect can run up to one frame
        // past its end time.
        if (isDoublePointsActive && Time.time >= doublePointsEndTime)
        {
            isDoublePointsActive = false;
            Debug.Log("💰 Double Points effect has ended.");
        }
    }

    public void AddPoints(float baseAmount)
    {
        // Example: AddPoints(50) adds 100 while double points is active and 50 otherwise.
        float finalAmount = isDoublePointsActive ? baseAmount * 2f : baseAmount;
        currentBank += finalAmount;
    }

    public void ActivateDoublePoints(float duration = 30f)
    {
        isDoublePointsActive = true;
        // A repeat call replaces the end time instead of adding to it: with 10 s left,
        // ActivateDoublePoints(30) leaves 30 s.
        doublePointsEndTime = Time.time + duration;
        Debug.Log($"💰 DOUBLE POINTS ACTIVATED for {duration} seconds! All hits & kills now x2");
    }
}
