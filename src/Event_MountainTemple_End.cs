/*
 * Raises a hidden door once a hat has been caught. If the hat is already collected, the door is
 * placed at its shown position and made usable at once. Otherwise the door is hidden and disabled,
 * and the coroutine waits for the hat, then slides the door up with shake, rumble and particles
 * before giving control back.
 */
using UnityEngine;
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Rumble;

/// <summary>
/// The door is moved through its Rigidbody2D position, and its action module is enabled only once
/// it is in place.
/// </summary>
public class Event_MountainTemple_End : EventScript
{
    public  Rigidbody2D     Door_Rb;
    public  Door            Door_script;
    public  Transform       Door_HiddenPos, Door_ShowPos;
    public  HatCatch        hatCatch;
    public  ParticleSystem  doorParticles;
    public  SFX_Object      SFX_Rumble;
    public  RumbleAsset     rumble_door;
    public  SFX_Object      SFX_OnDoorAppear;

    public override System.Collections.IEnumerator EventsCoroutine()
    {
        if (hatCatch.HasBeenCollected)
        {
            Door_Rb.position = Door_ShowPos.position;
            Door_script.actionModule.enabled = true;
        }
        else
        {
            Door_Rb.position = Door_HiddenPos.position;
            Door_script.actionModule.enabled = false;
            while (!hatCatch.HasBeenCollected)
                yield return null;

            #region appearing of door

            LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);

            yield return Yields.WaitForASec;
            SoundSystem_SFXPlayer SP_Rumble = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Rumble);
            RumbleInstance RI = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_door);
            LevelSpecific.S.PikuCam.StartShake(0.25f);
            doorParticles.Play();

            GameManager.SoundSystem.PlayW_SFX(SFX_OnDoorAppear, Door_Rb.transform);

            // Over 2.5 seconds, i / 2.5 runs from 0 to 1; at i = 1.25 the door is halfway. The
            // last frame can stop short, so the position is set exactly afterwards.
            float i = 0;
            while (i < 2.5f)
            {
                Door_Rb.position = Vector2.Lerp(Door_HiddenPos.position, Door_ShowPos.position, i / 2.5f);

                yield return null;
                i += Time.deltaTime;
            }
            Door_Rb.position = Door_ShowPos.position;
            Door_script.actionModule.enabled = true;
            SP_Rumble.Stop();
            RI.Stop();
            doorParticles.Stop();
            LevelSpecific.S.PikuCam.StopShake(false);

            yield return Yields.WaitForASemiSec;

            LevelSpecific.S.Piku.PlayerInput();
            // The door is registered with Piku's action detector and the detector refreshed, so
            // the newly enabled door can be used right away.
            LevelSpecific.S.Piku.actionDetector.RegisterActionTarget(Door_script.actionModule);
            LevelSpecific.S.Piku.actionDetector.Refresh(false);


            #endregion

        }

    }
}
