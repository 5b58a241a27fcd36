/*
 * Drives a settings panel with dropdowns for resolution, window mode, frame-rate cap and VSync,
 * and three volume sliders routed to exposed AudioMixer parameters. Awake fills the dropdowns,
 * loads saved indices and slider values from PlayerPrefs or derives them from live settings, then
 * applies and saves them at once. OnEnable and Back reset the controls to the settings in effect,
 * so picks not applied through ApplySettings are dropped. Back then shows the previous panel and
 * hides this one a frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class OptionsController : MonoBehaviour
{
    [Header("UI References")]
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown windowModeDropdown;
    public TMP_Dropdown fpsDropdown;
    public TMP_Dropdown vsyncDropdown;

    [Header("Audio Settings")]
    public AudioMixer audioMixer;
    public Slider sfxVolumeSlider;
    public Slider environmentVolumeSlider;
    public Slider musicVolumeSlider;

    [Header("Options Panel")]
    public GameObject optionsPanel;

    [Header("Optional: Panel to show on Back (e.g., Pause Menu) - auto-assigned by PauseMenuController")]
    public GameObject previousMenuPanel;

    private Resolution[] resolutions;
    /// <summary>
    /// "Unlimited" stands for targetFrameRate -1; the other entries are parsed as integers in
    /// ApplySettings.
    /// </summary>
    private List<string> fpsOptions = new List<string> { "30", "60", "120", "144", "240", "Unlimited" };
    private List<string> windowModeOptions = new List<string> { "Windowed", "Borderless Window", "Fullscreen" };
    private List<string> vsyncOptions = new List<string> { "Off", "On" };
    /// <summary>
    /// Parallel to windowModeOptions, so dropdown index 1, "Borderless Window", applies
    /// FullScreenWindow.
    /// </summary>
    private FullScreenMode[] fullScreenModes = {
        FullScreenMode.Windowed,
        FullScreenMode.FullScreenWindow,
        FullScreenMode.ExclusiveFullScreen
    };

    /// <summary>
    /// These names serve both as the exposed mixer parameters and as the PlayerPrefs keys for the
    /// slider values.
    /// </summary>
    private const string SFX_PARAM = "SFXVolume";
    private const string ENV_PARAM = "EnvironmentVolume";
    private const string MUSIC_PARAM = "MusicVolume";

    void Awake()
    {
        // Options lists instead of enums
        fpsDropdown.ClearOptions();
        fpsDropdown.AddOptions(fpsOptions);

        windowModeDropdown.ClearOptions();
        windowModeDropdown.AddOptions(windowModeOptions);

        vsyncDropdown.ClearOptions();
        vsyncDropdown.AddOptions(vsyncOptions);

        // Setup resolutions dropdown
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
        List<string> resolutionOptions = new List<string>();
        HashSet<string> addedResolutions = new HashSet<string>();

        int currentResolutionIndex = 0;
        // Screen.resolutions can list one size several times at different refresh rates. The
        // string set keeps only the first, so dropdown indices count distinct sizes, not entries
        // of the array.
        for (int i = 0; i < resolutions.Length; i++)
        {
            string res = resolutions[i].width + " x " + resolutions[i].height;
            if (!addedResolutions.Contains(res))
            {
                addedResolutions.Add(res);
                resolutionOptions.Add(res);
                if (resolutions[i].width == Screen.width &&
                    resolutions[i].height == Screen.height)
                {
                    // Points at the deduplicated option for the game's current size; stays 0 if
                    // that size is not listed.
                    currentResolutionIndex = resolutionOptions.Count - 1;
                }
            }
        }

        resolutionDropdown.AddOptions(resolutionOptions);

        // Load saved values
        if (PlayerPrefs.HasKey("ResolutionIndex"))
        {
            // Saved indices refer to the deduplicated list built above, so they rely on the same
            // display modes being reported on the next run.
            resolutionDropdown.value = PlayerPrefs.GetInt("ResolutionIndex");
        }
        else
        {
            resolutionDropdown.value = currentResolutionIndex;
        }

        if (PlayerPrefs.HasKey("WindowModeIndex"))
        {
            windowModeDropdown.value = PlayerPrefs.GetInt("WindowModeIndex");
        }
        else
        {
            windowModeDropdown.value = Array.IndexOf(fullScreenModes, Screen.fullScreenMode);
        }

        if (PlayerPrefs.HasKey("FPSIndex"))
        {
            int savedFPS = PlayerPrefs.GetInt("FPSIndex");
            if (savedFPS < fpsOptions.Count)  // Safety check
            {
                fpsDropdown.value = savedFPS;
            }
        }
        else
        {
            // Maps the live cap to an option: -1 selects Unlimited, and a listed rate selects its
            // own entry (144 gives index 3). Any other rate falls back to index 1, "60".
            int currentFPS = Application.targetFrameRate;
            int fpsIndex = (currentFPS == -1) ?
                fpsOptions.Count - 1 :
                fpsOptions.FindIndex(s => s == currentFPS.ToString());
            if (fpsIndex == -1) fpsIndex = 1;
            fpsDropdown.value = fpsIndex;
        }
        if(PlayerPrefs.HasKey("VSyncIndex"))
        {
            vsyncDropdown.value = PlayerPrefs.GetInt("VSyncIndex");
        }
        else
        {
            int currentVSync = QualitySettings.vSyncCount;
            // Any vSyncCount above zero, including 2, shows as On.
            int vsyncIndex = (currentVSync > 0) ? 1 : 0;
            vsyncDropdown.value = vsyncIndex;
        }

        // Sliders default to 1, which ApplySettings turns into 0 dB.
        sfxVolumeSlider.value = PlayerPrefs.GetFloat(SFX_PARAM, 1f);
        environmentVolumeSlider.value = PlayerPrefs.GetFloat(ENV_PARAM, 1f);
        musicVolumeSlider.value = PlayerPrefs.GetFloat(MUSIC_PARAM, 1f);

        resolutionDropdown.RefreshShownValue();
        windowModeDropdown.RefreshShownValue();
        fpsDropdown.RefreshShownValue();
        vsyncDropdown.RefreshShownValue();

        // Applying here pushes the loaded choices to the screen, frame rate and mixer, and writes
        // them back to PlayerPrefs.
        ApplySettings();
    }

    void OnEnable()
    {
        RefreshUIToCurrent();
    }

    /// <summary>
    /// The dropdowns are read from the settings currently in effect rather than from saved values,
    /// so unapplied dropdown picks are discarded.
    /// </summary>
    private void RefreshUIToCurrent()
    {
        // Resolution: Find index by comparing the game's own size (Screen.currentResolution is the
        // desktop's when windowed)
        string currentRes = Screen.width + " x " + Screen.height;
        // Matching is by option text, so the string must use the same "W x H" format built in
        // Awake.
        int resIndex = 0;
        bool found = false;
        for (int i = 0; i < resolutionDropdown.options.Count; i++)
        {
            if (resolutionDropdown.options[i].text == currentRes)
            {
                resIndex = i;
                found = true;
                break;
            }
        }
        if (!found && resolutionDropdown.options.Count > 0)
        {
            Debug.LogWarning("Current resolution not found in dropdown options. Defaulting to first.");
            resIndex = 0;
        }
        resolutionDropdown.value = resIndex;
        resolutionDropdown.RefreshShownValue();

        // Window Mode
        int winIndex = Array.IndexOf(fullScreenModes, Screen.fullScreenMode);
        // A mode outside the three listed ones shows as Fullscreen.
        if (winIndex == -1) winIndex = 2;
        windowModeDropdown.value = winIndex;
        windowModeDropdown.RefreshShownValue();

        // FPS
        int currentFPS = Application.targetFrameRate;
        int fpsIndex = (currentFPS == -1) ?
            fpsOptions.Count - 1 :
            fpsOptions.FindIndex(s => s == currentFPS.ToString());
        if (fpsIndex == -1) fpsIndex = 1;
        fpsDropdown.value = fpsIndex;
        fpsDropdown.RefreshShownValue();

        // VSync
        int vsyncIndex = (QualitySettings.vSyncCount > 0) ? 1 : 0;
        vsyncDropdown.value = vsyncIndex;
        vsyncDropdown.RefreshShownValue();

        // Audio (sliders already get set in Awake; these reload from saved values)
        sfxVolumeSlider.value = PlayerPrefs.GetFloat(SFX_PARAM, 1f);
        environmentVolumeSlider.value = PlayerPrefs.GetFloat(ENV_PARAM, 1f);
        musicVolumeSlider.value = PlayerPrefs.GetFloat(MUSIC_PARAM, 1f);
    }

    public void ApplySettings()
    {
        // --- Graphics: Apply and save each separately ---

        // Resolution
        string selectedRes = resolutionDropdown.options[resolutionDropdown.value].text;
        // Splitting "1920 x 1080" on 'x' gives "1920 " and " 1080", which are trimmed before
        // parsing.
        string[] resParts = selectedRes.Split('x');
        int width = int.Parse(resParts[0].Trim());
        int height = int.Parse(resParts[1].Trim());
        // The window mode comes from the parallel fullScreenModes array, so size and mode are
        // applied together in one SetResolution call.
        FullScreenMode fullScreenMode = fullScreenModes[windowModeDropdown.value];
        Screen.SetResolution(width, height, fullScreenMode);

        // FPS
        string selectedFPS = fpsOptions[fpsDropdown.value];
        Application.targetFrameRate = (selectedFPS == "Unlimited") ? -1 : int.Parse(selectedFPS);

        // VSync
        QualitySettings.vSyncCount = vsyncDropdown.value;

        // --- Audio: All at once ---
        ApplyAudioVolumes();

        // --- Save: Batch all PlayerPrefs ---
        PlayerPrefs.SetInt("ResolutionIndex", resolutionDropdown.value);
        PlayerPrefs.SetInt("WindowModeIndex", windowModeDropdown.value);
        PlayerPrefs.SetInt("FPSIndex", fpsDropdown.value);
        PlayerPrefs.SetInt("VSyncIndex", vsyncDropdown.value);
        PlayerPrefs.SetFloat(SFX_PARAM, sfxVolumeSlider.value);
        PlayerPrefs.SetFloat(ENV_PARAM, environmentVolumeSlider.value);
        PlayerPrefs.SetFloat(MUSIC_PARAM, musicVolumeSlider.value);
        // Writes the batch to disk so the values persist without waiting for a normal quit.
        PlayerPrefs.Save();

        Debug.Log("Settings applied and saved.");
    }

    private void ApplyAudioVolumes()
    {
        // Without a mixer the slider values are still saved by ApplySettings, just not applied.
        if (audioMixer == null) return;

        SetMixerVolume(sfxVolumeSlider, SFX_PARAM);
        SetMixerVolume(environmentVolumeSlider, ENV_PARAM);
        SetMixerVolume(musicVolumeSlider, MUSIC_PARAM);
    }

    private void SetMixerVolume(Slider slider, string parameterName)
    {
        if (slider == null) return;
        float volume = slider.value;
        // Converts the linear slider to decibels: 1 gives 0 dB, 0.5 about -6 dB and 0.1 gives -20
        // dB. Log10 of zero is negative infinity, so zero maps to -80 dB.
        float db = (volume > 0) ? 20f * Mathf.Log10(volume) : -80f;
        audioMixer.SetFloat(parameterName, db);
    }

    public void Back()
    {
        Debug.Log($"OptionsController.Back() called on {gameObject.name}. Refreshing UI to current applied settings.");

        // Refresh UI right now, same frame -> no odd "last selection" flash
        RefreshUIToCurrent();

        // The deferring coroutine has to be started while this object is still active.
        StartCoroutine(DeactivateAfterFrame());
    }

    private IEnumerator DeactivateAfterFrame()
    {
        // One frame later, UI has fully settled
        yield return null;
        // The previous panel is shown before this one is hidden, so the screen is never left
        // without a menu.
        if (previousMenuPanel != null)
        {
            previousMenuPanel.SetActive(true);
        }
        optionsPanel.SetActive(false);
        Debug.Log("Options panel deactivated after UI revert.");
    }
}
