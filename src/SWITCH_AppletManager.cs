/*
 * While enabled, polls until CooldownDuration seconds of unscaled time have passed since
 * LastAppletCall, then disables itself and has the player manager refresh all players and check
 * them for the current play mode.
 */
using UnityEngine;

public class SWITCH_AppletManager : MonoBehaviour
{
    public PlayerManager playerManager;

    float LastAppletCall;
    float CooldownDuration = 1;

    void Start()
    {
        this.enabled = false;
    }

    private void Update()
    {
        // Unscaled time keeps the cooldown running even while Time.timeScale is 0.
        if (LastAppletCall + CooldownDuration >= Time.unscaledTime)
            return;

        this.enabled = false;

        print(Time.time + ": Closing check loop.");

        playerManager.RefreshAllPlayers();
        playerManager.SWITCH_CheckForPlayers(GameManager.CurrentPlayMode);
    }

    public bool LaunchApplet(PlayMode newPlayMode)
    {
        bool result = true;

        print(Time.time + ": Trying to launch applet...");

        if (enabled)
        {
            print(Time.time + ": We're in cooldown! Aborting!");

            return result;
        }

        return result;
    }
}
