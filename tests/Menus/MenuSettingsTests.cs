/*
 * Tests the settings panel. SettingsPanel builds the panel with its sliders, language options,
 * toggles and apply button, and wires the slider and language listeners as a scene would. A
 * session is opened from the saved settings. Slider changes are heard through the mixer at once
 * and show the apply button. ApplySettings writes the values to the global save, and
 * CloseSettingsSession discards unapplied changes. The last test checks which language is chosen
 * when settings are first loaded.
 */
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuSettingsTests : SaveTest
{
    static UI_PauseMenu_BoolButton Toggle(string name)
    {
        return new GameObject(name).AddComponent<UI_PauseMenu_BoolButton>();
    }

    static UI_MenuPanel_Settings SettingsPanel()
    {
        MenuKit.Rig();
        new GameObject("SlotManager").AddComponent<SlotManager>();
        var panel = MenuKit.Panel<UI_MenuPanel_Settings>(Make<UI_PauseMenu>(), "settings");
        panel.Slider_Music = new GameObject("music").AddComponent<Slider>();
        panel.Slider_SFX = new GameObject("sfx").AddComponent<Slider>();
        // The panel's volume updates are tied to the sliders here, so setting a slider's value
        // runs them.
        panel.Slider_Music.onValueChanged.AddListener(v => panel.UpdateVolume_Music());
        panel.Slider_SFX.onValueChanged.AddListener(v => panel.UpdateVolume_SFX());
        panel.LanguageOptions = new GameObject("language").AddComponent<UI_PauseMenu_TextOptions>();
        panel.LanguageOptions.OnValueChanged.AddListener(panel.UpdateLanguage);
        panel.button_fullscreen = Toggle("fullscreen");
        panel.button_vsync = Toggle("vsync");
        panel.button_rumble = Toggle("rumble");
        panel.button_screenshake = Toggle("screenshake");
        panel.button_resolutions = new GameObject("resolution").AddComponent<UI_PauseMenu_ResOptions>();
        panel.button_antialiasing = new GameObject("aa").AddComponent<UI_PauseMenu_Antialiasing>();
        panel.button_antialiasing.text = panel.button_antialiasing.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        panel.ApplyButton = new GameObject("apply");
        panel.ApplyButton.SetActive(false);
        panel.button_back = new GameObject("back");
        panel.AS_MUSIC = panel.gameObject.AddComponent<AudioSource>();
        panel.AS_SFX = panel.gameObject.AddComponent<AudioSource>();
        panel.punch_MUSIC_left = new GameObject("mL").AddComponent<UI_PunchScale>();
        panel.punch_MUSIC_right = new GameObject("mR").AddComponent<UI_PunchScale>();
        panel.punch_SFX_left = new GameObject("sL").AddComponent<UI_PunchScale>();
        panel.punch_SFX_right = new GameObject("sR").AddComponent<UI_PunchScale>();
        panel.SaveParams_Settings = new SavingParameters(true, false, false, false, false, false, false, true);
        return panel;
    }

    /// <summary>
    /// The mixer stores decibels, and 10^(dB/20) turns them back into a linear value: -7.96 dB
    /// gives 0.4. The assert makes the test fail if the parameter is missing.
    /// </summary>
    static float MixerVolume(string param)
    {
        float db;
        Assert.True(GameManager.SoundSystem.MixerMAIN.GetFloat(param, out db));
        return Mathf.Pow(10f, db / 20f);
    }

    [Fact]
    public void ANewMusicVolumeIsHeardAtOnceAndApplyWritesItToTheGlobalSave()
    {
        var panel = SettingsPanel();
        EngineLoop.Frame();
        panel.OpenSettingsSession();
        // The session starts from the saved music volume of 1.
        Assert.Equal(1f, panel.Slider_Music.value);

        // A new value shows the apply button and starts the punch effect. After 1.6 s the mixer is
        // at 0.4 while the saved setting is still 1.
        panel.Slider_Music.value = 0.4f;
        Assert.True(panel.ApplyButton.activeSelf);
        Assert.True(panel.punch_MUSIC_left.enabled);
        EngineLoop.Run(1.6f);
        Assert.Equal(0.4f, MixerVolume("MUSIC_FULL_Vol"), 3);
        Assert.Equal(1f, Settings.S.Volume_Music);

        EventSystem.current.SetSelectedGameObject(panel.ApplyButton);
        // Applying saves 0.4 and hides the apply button. Selection moves from that button to back,
        // and reloading the global slot still gives 0.4.
        panel.ApplySettings();
        Assert.Equal(0.4f, Settings.S.Volume_Music);
        Assert.False(panel.ApplyButton.activeSelf);
        Assert.Same(panel.button_back, EventSystem.current.currentSelectedGameObject);
        Slot.Global.Load();
        Assert.Equal(0.4f, Settings.S.Volume_Music);
    }

    [Fact]
    public void LeavingWithoutApplyingRestoresTheSavedVolumesAndLanguageCountsAsAChange()
    {
        var panel = SettingsPanel();
        EngineLoop.Frame();
        panel.OpenSettingsSession();

        panel.Slider_SFX.value = 0.5f;
        EngineLoop.Run(1.6f);
        Assert.Equal(0.5f, MixerVolume("SFX_Vol"), 3);
        // Moving the slider back to the saved value leaves nothing to apply, so the button hides
        // again.
        panel.Slider_SFX.value = 1f;
        Assert.False(panel.ApplyButton.activeSelf);

        // A language change also shows the apply button.
        panel.LanguageOptions.OnSelectionChanged(1);
        Assert.True(panel.ApplyButton.activeSelf);
        panel.Slider_SFX.value = 0.2f;
        // Closing without applying puts the mixer back at the saved SFX volume of 1 and keeps EN.
        panel.CloseSettingsSession();
        Assert.Equal(1f, MixerVolume("SFX_Vol"), 3);
        Assert.Equal(languageEnum.EN, Settings.S.Language);

        panel.OpenSettingsSession();
        // Language option 1 is applied as FR.
        panel.LanguageOptions.OnSelectionChanged(1);
        panel.ApplySettings();
        Assert.Equal(languageEnum.FR, Settings.S.Language);
    }

    [Fact]
    public void FirstSettingsTakeTheSystemLanguage()
    {
        try
        {
            // A French system language loads FR. Arabic falls back to EN.
            Application.systemLanguage = SystemLanguage.French;
            Slot.Global.Load();
            Assert.Equal(languageEnum.FR, Settings.S.Language);
            Application.systemLanguage = SystemLanguage.Arabic;
            Slot.Global.Load();
            Assert.Equal(languageEnum.EN, Settings.S.Language);
        }
        finally
        {
            // English is restored and reloaded so that later tests start from EN.
            Application.systemLanguage = SystemLanguage.English;
            Slot.Global.Load();
        }
    }
}
