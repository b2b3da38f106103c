/*
 * Binds one Rewired action to a pole, so callers can ask a player found through PlayerManager.S
 * for that action's press, its axis value or its prompt sprite.
 */
using UnityEngine;
using Rewired;

[System.Serializable]
public struct InputStruct
{
    /// <summary>
    /// The index of the button in Rewired
    /// </summary>
    public InputWorld Input;
    public Pole Pole;

    public bool GetButtonDown (int PlayerID = 0) {
        // A Negative pole reads the action's negative direction, so one axis action can serve as
        // two separate buttons.
        if (Pole == Pole.Negative)
            return PlayerManager.S.GetPlayer(PlayerID).GetRewiredPlayer().GetNegativeButtonDown((int)Input);
        else
            return PlayerManager.S.GetPlayer(PlayerID).GetRewiredPlayer().GetButtonDown((int)Input);
    }

    public float GetAxis (int PlayerID) {
        return PlayerManager.S.GetPlayer(PlayerID).GetRewiredPlayer().GetAxis((int)Input);
    }

    public Sprite GetSprite(int PlayerID)
    {
        return PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(this);
    }
}
