/*
 * Test screen for controller vibration on player 0. UI callbacks play a preset rumble asset, stop
 * vibration, or send a custom vibration built from five sliders.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RumbleTestScene : MonoBehaviour
{
    public RumbleAsset DefaultRumble;

    public EventSystem eventSystem;
    public GameObject FirstSelected;

    public Slider FreLo;
    public Slider FreHi;

    public Slider AmpLo;
    public Slider AmpHi;

    public Slider Duration;

    public void TestDefaultRumble()
    {
        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(DefaultRumble, 0.5f);
    }

    public void StopVibrations()
    {
        PlayerManager.S.GetPlayer(0).StopVibrate();
    }

    public void PlaySwitchVibration()
    {
        // The duration slider value is divided by 100 before use, so 150 is passed as 1.5.
        PlayerManager.S.GetPlayer(0).SWITCH_Vibrate(FreLo.value, FreHi.value, AmpLo.value, AmpHi.value, Duration.value / 100f);
    }

    private void Start()
    {
        eventSystem.SetSelectedGameObject(FirstSelected);
    }

    private void Update()
    {
        // Pressing button 5 puts the UI selection back on FirstSelected.
        if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(5))
            eventSystem.SetSelectedGameObject(FirstSelected);
    }
}
