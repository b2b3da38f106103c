/*
 * One player as PlayerManager sees it: its Rewired player, the controller it currently uses and
 * that controller's glyphs (sprites and TextMeshPro sprite codes for an action), and the
 * vibrations playing on it.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Pikuniku.Rumble;

/// <summary>
/// Wraps one Rewired player, found by PlayerID on every call. RefreshActiveControllerInfo must run
/// before glyph lookups return anything, because it sets ActiveController and fetches the sprite
/// mapper that turns a bound element into a sprite or TextMeshPro code. Vibration requests add
/// RumbleInstances stamped with unscaled time. Each UpdateVibration call then drops finished
/// instances, sums the rest and drives the motors through SetMotors, which remembers which joystick
/// it started so that a controller change silences the old one.
/// </summary>
public class PikuPlayer
{
    public readonly int PlayerID;

    private readonly PlayerManager manager;
    private SpriteMapper spriteMapper;

    private readonly List<RumbleInstance> rumbles = new List<RumbleInstance>(4);
    /// <summary>
    /// The joystick last given non-zero levels, kept so that SetMotors can stop it later.
    /// </summary>
    private Joystick vibratingJoystick;

    public Controller ActiveController { get; private set; }
    /// <summary>
    /// Keeps its previous value when refreshed with a null controller, so isJoystick and isKeyboard
    /// then describe the last real controller.
    /// </summary>
    public ControllerType CurrentControllerType { get; private set; }

    public bool isJoystick
    {
        get { return CurrentControllerType == ControllerType.Joystick; }
    }

    public bool isKeyboard
    {
        get { return CurrentControllerType == ControllerType.Keyboard; }
    }

    public PikuPlayer(int playerID, PlayerManager manager)
    {
        PlayerID = playerID;
        this.manager = manager;
    }

    public Player GetRewiredPlayer()
    {
        return ReInput.players.GetPlayer(PlayerID);
    }

    #region Controllers

    public void RefreshActiveControllerInfo(Controller controller)
    {
        ActiveController = controller;
        if (controller != null)
        {
            CurrentControllerType = controller.type;
        }
        spriteMapper = manager.GetSpriteMapper(controller);
    }

    public void ClearAllControllers()
    {
        GetRewiredPlayer().controllers.ClearAllControllers();
        SetMotors(0f, 0f);
        ActiveController = null;
        spriteMapper = null;
    }

    public bool IsSwitchController()
    {
        return spriteMapper != null && spriteMapper.isSwitch;
    }

    #endregion

    #region Input glyphs

    public Sprite GetInputSprite(InputStruct input)
    {
        return GetInputSprite((int)input.Input, input.Pole);
    }

    public Sprite GetInputSprite(InputWorld input)
    {
        return GetInputSprite((int)input, Pole.Positive);
    }

    /// <summary>
    /// For action IDs outside InputWorld. Always asks for the positive pole.
    /// </summary>
    public Sprite GetInputSprite(int actionID)
    {
        return GetInputSprite(actionID, Pole.Positive);
    }

    public string GetCode(InputWorld input)
    {
        return GetCode((int)input);
    }

    // The TextMeshPro sprite tag showing the element the action is bound to on the current controller.
    public string GetCode(int actionID)
    {
        ActionElementMap elementMap = GetElementMap(actionID, Pole.Positive);
        if (spriteMapper == null || elementMap == null)
        {
            // Empty when there is no controller or mapper, or when the action has no binding on
            // the active controller.
            return string.Empty;
        }
        return spriteMapper.GetCode(elementMap);
    }

    private Sprite GetInputSprite(int actionID, Pole pole)
    {
        ActionElementMap elementMap = GetElementMap(actionID, pole);
        if (spriteMapper == null || elementMap == null)
        {
            // Null under the same conditions that make GetCode return an empty string.
            return null;
        }
        return spriteMapper.GetSprite(elementMap);
    }

    // The active controller's element bound to the action, preferring the one pushing the action
    // towards the given pole.
    private ActionElementMap GetElementMap(int actionID, Pole pole)
    {
        if (ActiveController == null)
        {
            return null;
        }

        ActionElementMap first = null;
        foreach (ActionElementMap elementMap in GetRewiredPlayer().controllers.maps.ElementMapsWithAction(ActiveController, actionID, true))
        {
            // For an axis action bound to both directions of a stick, asking for Pole.Negative
            // returns the negative binding. If no binding matches the pole, the first one
            // enumerated is used.
            if (elementMap.axisContribution == pole)
            {
                return elementMap;
            }
            if (first == null)
            {
                first = elementMap;
            }
        }
        return first;
    }

    #endregion

    #region Vibration

    public void Vibrate_OneShot(RumbleAsset asset, float duration = 0f)
    {
        if (asset == null)
        {
            return;
        }

        // A positive duration overrides the asset's own. With duration 0 and asset.Duration 0.3,
        // the rumble lasts 0.3; if both are zero or less, nothing is queued.
        float length = duration > 0f ? duration : asset.Duration;
        if (length <= 0f)
        {
            return;
        }
        rumbles.Add(new RumbleInstance(asset.LowMotor, asset.HighMotor, asset.Envelope, length, Time.unscaledTime));
    }

    public RumbleInstance Vibrate_Loop(RumbleAsset asset)
    {
        // Has no envelope and a zero length. A null asset still gives a silent instance, and the
        // returned instance is what the caller keeps in order to call Stop on it.
        RumbleInstance instance = asset != null
            ? new RumbleInstance(asset.LowMotor, asset.HighMotor, null, 0f, Time.unscaledTime)
            : new RumbleInstance(0f, 0f, null, 0f, Time.unscaledTime);
        rumbles.Add(instance);
        return instance;
    }

    // A Switch HD-rumble request; the motors here only take the two amplitudes, for the duration.
    public void SWITCH_Vibrate(float lowFrequency, float highFrequency, float lowAmplitude, float highAmplitude, float duration)
    {
        if (duration <= 0f)
        {
            return;
        }
        // The two frequencies are not used; only the amplitudes reach the motors.
        rumbles.Add(new RumbleInstance(lowAmplitude, highAmplitude, null, duration, Time.unscaledTime));
    }

    public void StopVibrate()
    {
        // Each instance is told to Stop before the list is emptied. The motors are then zeroed at
        // once rather than at the next UpdateVibration.
        for (int i = 0; i < rumbles.Count; i++)
        {
            rumbles[i].Stop();
        }
        rumbles.Clear();
        SetMotors(0f, 0f);
    }

    // Drops finished vibrations and sets the motors to the sum of the others (none when the
    // settings forbid rumble).
    public void UpdateVibration(float time)
    {
        float low = 0f;
        float high = 0f;

        // Walks the list backwards so that RemoveAt does not skip the entry after a removed one.
        for (int i = rumbles.Count - 1; i >= 0; i--)
        {
            if (rumbles[i].IsFinished(time))
            {
                rumbles.RemoveAt(i);
                continue;
            }

            float instanceLow, instanceHigh;
            rumbles[i].GetLevels(time, out instanceLow, out instanceHigh);
            low += instanceLow;
            high += instanceHigh;
        }

        // Checked after summing. A missing Settings object leaves rumble allowed.
        if (Pikuniku.Persistence.Settings.S != null && !Pikuniku.Persistence.Settings.S.allowRumble)
        {
            low = high = 0f;
        }

        // Sums can go above 1: two instances at low 0.7 give 1.4, which is clamped to 1.
        SetMotors(Mathf.Clamp01(low), Mathf.Clamp01(high));
    }

    private void SetMotors(float low, float high)
    {
        Joystick joystick = ActiveController as Joystick;
        // When the active controller has changed, the joystick that was vibrating is stopped.
        if (vibratingJoystick != null && vibratingJoystick != joystick)
        {
            vibratingJoystick.SetVibration(0f, 0f);
            vibratingJoystick = null;
        }

        // A keyboard or other non-joystick controller has no motors to drive.
        if (joystick == null)
        {
            return;
        }

        if (low > 0f || high > 0f)
        {
            joystick.SetVibration(low, high);
            vibratingJoystick = joystick;
        }
        else if (vibratingJoystick != null)
        {
            joystick.SetVibration(0f, 0f);
            vibratingJoystick = null;
        }
    }

    #endregion
}
