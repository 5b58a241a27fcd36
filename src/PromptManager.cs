using UnityEngine;
using TMPro;

/// <summary>
/// One shared prompt line used by the buy stations, doors and the mystery box. Whoever calls Show
/// last decides the text.
/// </summary>
public class PromptManager : MonoBehaviour
{
    public static PromptManager Instance { get; private set; }

    [Header("UI")]
    public TextMeshProUGUI promptText;

    void Awake()
    {
        // A second copy destroys itself, so only the first instance shows prompts. It is not kept
        // across scenes, since promptText belongs to this scene.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void Show(string message)
    {
        promptText.text = message;
        promptText.enabled = true;
    }

    public void Hide()
    {
        // Only the text is hidden; the last message stays in it until the next Show.
        promptText.enabled = false;
    }
}
