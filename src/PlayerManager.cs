/*
 * Owns one PikuPlayer per Rewired player: follows which controller each one uses (raising
 * Event_OnControllerChanged so input glyphs refresh), picks the glyph sheet for it, and drives the
 * players' vibrations every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager S;

    public WaitForInput wfi;

    [Header("Input glyphs")]
    public SpriteMapper_Keyboard KeyboardMapper;
    public SpriteMapper_Joystick[] JoystickMappers;

    public bool UI_InputRefreshRequired;

    public event Action<int> Event_OnControllerChanged;

    private readonly List<PikuPlayer> players = new List<PikuPlayer>(2);

    void Awake()
    {
        S = this;
    }

    void Start()
    {
        RefreshAllPlayers();
    }

    void Update()
    {
        for (int i = 0; i < players.Count; i++)
        {
            // While the controller applet runs, it decides who uses which controller.
            if (wfi == null || !wfi.isRunning)
            {
                Controller last = players[i].GetRewiredPlayer().controllers.GetLastActiveController();
                if (last != null && last != players[i].ActiveController)
                {
                    players[i].RefreshActiveControllerInfo(last);
                    OnControllerChangedForPlayer(i);
                }
            }

            players[i].UpdateVibration(Time.unscaledTime);
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < players.Count; i++)
        {
            players[i].StopVibrate();
        }

        if (S == this)
        {
            S = null;
        }
    }

    public PikuPlayer GetPlayer(int playerID = 0)
    {
        while (players.Count <= playerID)
        {
            players.Add(new PikuPlayer(players.Count, this));
        }
        return players[playerID];
    }

    public void OnControllerChangedForPlayer(int playerID)
    {
        UI_InputRefreshRequired = true;
        Event_OnControllerChanged?.Invoke(playerID);
    }

    // Takes each player's controller again from Rewired: the last one used, else its first
    // joystick, else the keyboard if it has it.
    public void RefreshAllPlayers()
    {
        GetPlayer(0);
        for (int i = 0; i < players.Count; i++)
        {
            Player.ControllerHelper controllers = players[i].GetRewiredPlayer().controllers;
            Controller controller = controllers.GetLastActiveController();
            if (controller == null && controllers.joystickCount > 0)
            {
                controller = controllers.Joysticks[0];
            }
            if (controller == null && controllers.hasKeyboard)
            {
                controller = ReInput.controllers.Keyboard;
            }

            players[i].RefreshActiveControllerInfo(controller);
            OnControllerChangedForPlayer(i);
        }
    }

    // Opens the controller applet when the play mode lacks a player's controller.
    public void SWITCH_CheckForPlayers(PlayMode playMode)
    {
        if (wfi == null || wfi.isRunning)
        {
            return;
        }

        if (playMode == PlayMode.COOP)
        {
            if (GetPlayer(0).ActiveController == null || GetPlayer(1).ActiveController == null)
            {
                wfi.LaunchApplet_MultiPlayer(GameManager.isPausing);
            }
        }
        else if (GetPlayer(0).ActiveController == null)
        {
            wfi.LaunchApplet_SinglePlayer(GameManager.isPausing);
        }
    }

    // The glyph sheet for a controller: the keyboard's, or the joystick sheet whose hardware map is
    // named after the joystick's hardware (the first one when none matches).
    public SpriteMapper GetSpriteMapper(Controller controller)
    {
        if (controller == null)
        {
            return null;
        }

        if (controller.type != ControllerType.Joystick)
        {
            return KeyboardMapper;
        }

        if (JoystickMappers == null || JoystickMappers.Length == 0)
        {
            return null;
        }

        for (int i = 0; i < JoystickMappers.Length; i++)
        {
            if (JoystickMappers[i] != null && JoystickMappers[i].JoystickMap != null
                && JoystickMappers[i].JoystickMap.name == controller.hardwareName)
            {
                return JoystickMappers[i];
            }
        }
        return JoystickMappers[0];
    }
}
