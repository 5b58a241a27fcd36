/*
 * Toggles an on-screen controls panel with a key and shows a reminder label exactly when the panel
 * is hidden. Awake resolves the two labels, Start applies startEnabled, and Toggle, ShowControls
 * and HideControls each set isEnabled and then call UpdateVisibility.
 */
using UnityEngine;
using TMPro;

public class ControlsOverlay : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private bool startEnabled = true;
    [SerializeField] private KeyCode toggleKey = KeyCode.C;
    
    [Header("Text References")]
    [SerializeField] private TextMeshProUGUI controlsText;
    [SerializeField] private TextMeshProUGUI reminderText;

    private bool isEnabled;

    private void Awake()
    {
        // Auto-assign if not set in inspector
        if (controlsText == null)
        {
            // Searches this object and its children, taking the first TextMeshProUGUI found there.
            controlsText = GetComponentInChildren<TextMeshProUGUI>();
        }
        
        if (reminderText == null)
        {
            // Try to find reminder text by name
            var reminderObj = GameObject.Find("ControlsReminder");
            if (reminderObj != null)
            {
                reminderText = reminderObj.GetComponent<TextMeshProUGUI>();
            }
        }
        
        if (controlsText == null)
        {
            Debug.LogError("ControlsOverlay: No main controls TextMeshProUGUI assigned or found! Disabling script.");
            // Disabling the component stops Update, so the toggle key does nothing without a
            // controls label.
            enabled = false;
            return;
        }
        
        if (reminderText == null)
        {
            Debug.LogWarning("ControlsOverlay: No reminder TextMeshProUGUI assigned or found. Reminder will not appear when hidden.");
        }
    }

    private void Start()
    {
        isEnabled = startEnabled;
        UpdateVisibility();
    }

    private void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            Toggle();
        }
    }

    private void Toggle()
    {
        isEnabled = !isEnabled;
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        // Show controls and hide reminder when enabled
        if (controlsText != null)
        {
            controlsText.enabled = isEnabled;
        }
        
        if (reminderText != null)
        {
            // The reminder is the inverse of the controls label, so one of the two is always shown
            // when both exist.
            reminderText.enabled = !isEnabled;
        }
    }

    // Public methods in case you want to control visibility from other scripts
    public void ShowControls()
    {
        isEnabled = true;
        UpdateVisibility();
    }

    public void HideControls()
    {
        isEnabled = false;
        UpdateVisibility();
    }
}
