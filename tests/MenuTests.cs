// The main menu (buttons, music and background, options, links) and
// the dropdown sample, driven through the example's commands.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    public MenuTests() : base("MainMenu") { }

    // Options swaps the panels, Quit quits, the menu resets the time scale and Play starts the game.
    [Fact]
    public void MenuButtons_OpenOptionsQuitAndPlay()
    {
        Do("ui", "OptionsButton");
        Assert.True(Named("OptionsPanel").activeSelf);
        Assert.False(Named("MenuPanel").activeSelf);

        Assert.Throws<System.ArgumentException>(() => Do("ui", "Background"));   // nothing to click: "? ui Background"
        Do("scene", "MainMenu");
        Do("ui", "QuitButton");
        Assert.True(EngineHost.QuitRequested);

        Time.timeScale = 0f;
        Do("scene", "MainMenu");
        Do("ui", "PlayButton");
        Assert.Equal("SampleScene", EngineHost.ActiveScene);
        Assert.NotNull(Player);
        Assert.Equal(1f, Time.timeScale);
    }

    // A song of the list loops; the background drifts near its place.
    [Fact]
    public void MenuMusicLoopsAndBackgroundDrifts()
    {
        var music = Get<AudioSource>("MenuMusic");
        Assert.Contains(music.clip?.name, new[] { "menu_song_1", "menu_song_2", "menu_song_3" });
        Do("wait", "130");
        Assert.True(music.isPlaying && music.loop);

        var bg = (RectTransform)Named("Background").transform;
        var offsets = Enumerable.Range(0, 40).Select(_ => { Do("wait", "0.5"); return bg.anchoredPosition - new Vector2(960, 540); }).ToList();
        Vector2 mean = offsets.Aggregate(Vector2.zero, (a, b) => a + b) / offsets.Count;
        Assert.True(offsets.Distinct().Count() > 30, "background stands still");
        Assert.True(mean.magnitude < 2f && offsets.All(o => o.magnitude < 7.1f), $"background drifts off its place: mean {mean}");
    }

    // Apply sets resolution, window mode, frame rate, VSync and the mixer in dB, and saves all.
    [Fact]
    public void OptionsApplySetsAndSavesTheChoices()
    {
        Do("ui", "OptionsButton");
        Do("select", "ResolutionDropdown", "0");
        Do("select", "WindowModeDropdown", "0");
        Do("select", "FPSDropdown", "1");
        Do("select", "VSyncDropdown", "0");
        Do("slide", "MusicSlider", "0.5");
        Do("ui", "ApplyButton");

        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Contains("Mixer: MusicVolume -6.02 dB, SFXVolume 0.00 dB, EnvironmentVolume 0.00 dB\n", Do("status"));

        PlayerPrefs.Reload();
        Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { "ResolutionIndex", "WindowModeIndex", "FPSIndex", "VSyncIndex" }.Select(k => PlayerPrefs.GetInt(k, -9)));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));

        Do("ui", "BackButton");
        Do("wait", "0.1");
        Do("ui", "OptionsButton");
        Assert.Equal("1280 x 720", TextOf("ResolutionDropdownLabel"));   // the window's size, not the desktop's
    }

    // The dropdowns list each size once and, with nothing saved, show the settings in effect.
    [Fact]
    public void OptionsDropdownsHaveNoRepeatsAndStartAtCurrentSettings()
    {
        Do("ui", "OptionsButton");
        Assert.Equal(new[] { "1280 x 720", "1600 x 900", "1920 x 1080" },
            Get<TMP_Dropdown>("ResolutionDropdown").options.Select(o => o.text));
        Assert.Equal(new[] { "Windowed", "Borderless Window", "Fullscreen" },
            Get<TMP_Dropdown>("WindowModeDropdown").options.Select(o => o.text));
        Assert.Equal(new[] { "1920 x 1080", "Borderless Window", "Unlimited", "On" },
            new[] { "Resolution", "WindowMode", "FPS", "VSync" }.Select(d => TextOf(d + "DropdownLabel")));
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        Assert.Equal(-1, Application.targetFrameRate);
    }

    // Saved choices come back on the next load of the options panel; a saved volume 0 gives -80 dB.
    [Fact]
    public void OptionsRestoreSavedChoicesOnNextLoad()
    {
        PlayerPrefs.SetInt("ResolutionIndex", 1);
        PlayerPrefs.SetInt("WindowModeIndex", 2);
        PlayerPrefs.SetInt("FPSIndex", 3);
        PlayerPrefs.SetInt("VSyncIndex", 0);
        PlayerPrefs.SetFloat("SFXVolume", 0f);
        PlayerPrefs.SetFloat("MusicVolume", 0.25f);
        PlayerPrefs.Save();
        PlayerPrefs.Reload();
        Do("scene", "MainMenu");
        Do("ui", "OptionsButton");

        Assert.Equal(new[] { "1600 x 900", "Fullscreen", "144", "Off" },
            new[] { "Resolution", "WindowMode", "FPS", "VSync" }.Select(d => TextOf(d + "DropdownLabel")));
        Assert.Equal(0.25f, Get<Slider>("MusicSlider").value);
        Assert.Equal(1600, Screen.currentResolution.width);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal(144, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Contains("Mixer: MusicVolume -12.04 dB, SFXVolume -80.00 dB, EnvironmentVolume 0.00 dB\n", Do("status"));
    }

    // Back shows the applied settings at once, not the unapplied choice, and swaps panels a frame later.
    [Fact]
    public void OptionsBackShowsAppliedSettingsAndLeavesOneFrameLater()
    {
        Do("ui", "OptionsButton");
        Do("select", "FPSDropdown", "0");
        Do("select", "ResolutionDropdown", "0");
        Do("slide", "MusicSlider", "0.2");

        Get<Button>("BackButton").onClick.Invoke();
        Assert.Equal("Unlimited", TextOf("FPSDropdownLabel"));
        Assert.Equal("1920 x 1080", TextOf("ResolutionDropdownLabel"));
        Assert.Equal(1f, Get<Slider>("MusicSlider").value);
        Assert.True(Named("OptionsPanel").activeSelf);
        Assert.False(Named("MenuPanel").activeSelf);

        EngineHost.Frame();
        Assert.False(Named("OptionsPanel").activeSelf);
        Assert.True(Named("MenuPanel").activeSelf);
        Assert.Equal(-1, Application.targetFrameRate);
        Assert.Equal(1920, Screen.currentResolution.width);
    }

    // The Patreon and Discord buttons and the link in the text open their addresses.
    [Fact]
    public void LinksOpenTheirAddresses()
    {
        Application.OpenedUrls.Clear();
        Do("ui", "PatreonButton");
        Do("ui", "DiscordButton");
        Do("ui", "CommunityText");
        Assert.Equal(new[] { "https://patreon.com/examplestudio", "https://discord.gg/EXAMPLE_INVITE", "https://community.example/invite" },
            Application.OpenedUrls);
    }

    // A click on the text beside the link opens nothing.
    [Fact]
    public void ClickBesideTheLinkOpensNothing()
    {
        Application.OpenedUrls.Clear();
        var text = Named("CommunityText");
        foreach (float dx in new[] { -290f, 280f })
            text.GetComponent<IPointerClickHandler>().OnPointerClick(
                new PointerEventData { position = (Vector2)text.transform.position + new Vector2(dx, 0) });
        Assert.Empty(Application.OpenedUrls);
    }
}

public class DropdownSampleTests : GameTest
{
    public DropdownSampleTests() : base("DropdownSample") { }

    // The button shows both dropdowns' values.
    [Fact]
    public void ButtonShowsBothValues()
    {
        Do("select", "DropdownWithoutPlaceholder", "1");
        Do("select", "DropdownWithPlaceholder", "2");
        Do("ui", "ShowButton");
        Assert.Equal("Selected values:\n1 - 2", TextOf("ResultText"));
    }

    // The error text while the placeholder dropdown has nothing chosen, whatever the other holds;
    // its first option counts as a choice.
    [Fact]
    public void ErrorTextUntilThePlaceholderDropdownHasAChoice()
    {
        Do("ui", "ShowButton");
        Assert.Equal("Error: Please make a selection", TextOf("ResultText"));
        Do("select", "DropdownWithoutPlaceholder", "2");
        Do("ui", "ShowButton");
        Assert.Equal("Error: Please make a selection", TextOf("ResultText"));
        Do("select", "DropdownWithPlaceholder", "0");
        Do("ui", "ShowButton");
        Assert.Equal("Selected values:\n2 - 0", TextOf("ResultText"));
    }
}
