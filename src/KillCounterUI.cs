/*
 * Shows the player's kill count as "Kills: N", refreshed every frame from the Bank found once at
 * Start on the Player-tagged object. Without a player or a text reference it does nothing.
 */
using UnityEngine;
using TMPro;

public class KillCounterUI : MonoBehaviour
{
    public TextMeshProUGUI killText;
    Bank bank;

    void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            bank = player.GetComponent<Bank>();
        }
    }

    void Update()
    {
        if (bank != null && killText != null)
        {
            killText.text = $"Kills: {bank.killCount}";
        }
    }
}
