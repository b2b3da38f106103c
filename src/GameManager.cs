/*
 * Game-wide state that outlives scenes: the sound system, Rewired players, pause/menu/dialogue
 * flags, play mode, language, platform and input context, the current save slot and the scene
 * history.
 */
global using InputContext = GameManager.InputContext;

using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using Pikuniku.Persistence;

public static class GameManager
{
    public enum InputContext
    {
        KEYBOARD = 0,
        KeyMouse = KEYBOARD,
        CONSOLE = 1
    }

    public static SoundSystem SoundSystem;
    public static GameManager_Common Common = new GameManager_Common();

    public static bool isPausing;
    public static bool dialogueIsPlaying;
    public static int OpenedMenu;
    public static Action<bool> OnGamePaused;

    public static PlayMode CurrentPlayMode = PlayMode.STORY;

    public static bool ComingFromTitleScreen;
    public static bool firstTimeOnTitleScreen = true;
    public static string LastRuntimePlayedScene = string.Empty;

    public static Action<languageEnum> OnLanguageChanged;

    private static float _timeScale = 1f;

    public static Player players(int playerID)
    {
        return ReInput.players.GetPlayer(playerID);
    }

    public static RuntimePlatform CurrentPlatform
    {
        get { return Application.platform; }
    }

    public static InputContext CurrentInputContext
    {
        get { return CurrentPlatform == RuntimePlatform.Switch ? InputContext.CONSOLE : InputContext.KEYBOARD; }
    }

    public static languageEnum CurrentLanguage
    {
        get { return Settings.S.Language; }
    }

    public static void SwitchLanguage(languageEnum newLanguage)
    {
        Settings.S.Language = newLanguage;
        OnLanguageChanged?.Invoke(newLanguage);
    }

    // The time scale the game runs at outside pauses; setting it also applies it.
    public static float timeScale
    {
        get { return _timeScale; }
        set
        {
            _timeScale = value;
            Time.timeScale = value;
        }
    }

    // Everything a body can't stand inside: ground, the solid rigidbodies and trampolines.
    public static int Layer_AllObstacles
    {
        get
        {
            return Layers.Bitwise.Ground
                | 1 << Layers.Integer.RigidbodyWalkable
                | 1 << Layers.Integer.RigidbodyNotWalkable
                | 1 << Layers.Integer.Trampoline;
        }
    }

    public static SlotData CurrentSlot
    {
        get { return SlotManager.S != null ? SlotManager.S.currentSlot : null; }
    }

    public static string CurrentSceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }
}
