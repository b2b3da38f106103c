/*
 * Runs the temple frog event once as a coroutine. If the saved flag "FOREST_TempleDone" is already
 * set, it only places the door in its open position and enables the door's action. Otherwise it
 * waits for Piku near the frog and plays the frog's mouth opening and closing. The tooth then
 * bounces to the ground, and control goes back to the player. Once the tooth is collected and the
 * inventory has finished adding it, the door rises with sound, camera shake and controller rumble.
 * The flag is written only after that last step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pikuniku;
using Pikuniku.Event;
using Pikuniku.Persistence;

public class Forest_Temple_FrogRoom : EventScript
{
    public Piku piku;
    public SkinnedMeshRenderer smr_mouth;
    public Mesh mesh_toothless;
    public Rigidbody2D rb_tooth;
    public Rigidbody2D rb_door;
    public ObjectCatch objCatch_tooth;
    public Transform pos_toothOnMouth;
    public Transform pos_toothOnGround;
    public Transform pos_doorHidden;
    public Transform pos_doorShow;
    public ParticleSystem particles_door;
    public EventTrigger trigger_nearFrog;
    public Door doorScript;

    public SFX_Object SFX_Rumble;
    public SFX_Object SFX_OnDoorOpen;
    public SFX_Object SFX_FrogTooth;
    public SFX_Object SFX_FrogMouth;
    public RumbleAsset rumble_door;

    public override IEnumerator EventsCoroutine()
    {
        bool isDone = DataManager.Get("FOREST_TempleDone", false);
        if (isDone)
        {
            rb_door.position = pos_doorShow.position;
            doorScript.actionModule.enabled = true;
            yield break;
        }

        // Both stay off until their step in the sequence, so the door can't be used early and the
        // tooth can't be caught while it is still falling.
        doorScript.actionModule.enabled = false;
        objCatch_tooth.collido.enabled = false;

        #region Frog
        yield return trigger_nearFrog.WaitUntilInside(piku);
        piku.BehaviorStart_StickToWithOrientation(pos_toothOnMouth);
        piku.LookIntenselyAt(pos_toothOnMouth);
        LevelSpecific.S.PikuCam.StartShake(0.2f);
        yield return Yields.WaitForASec;

        GameManager.SoundSystem.PlayW_SFX(SFX_FrogMouth, rb_tooth.transform, 1);
        // Ramps blend shape 0 from 0 to 100 over three seconds. For example, at i = 1.5 the weight
        // is 50.
        for (float i = 0; i < 3f; i += Time.deltaTime)
        {
            smr_mouth.SetBlendShapeWeight(0, i / 3f * 100f);
            yield return null;
        }
        LevelSpecific.S.PikuCam.StopShake();
        yield return Yields.WaitForASemiSec;

        GameManager.SoundSystem.PlayW_SFX(SFX_FrogTooth, rb_tooth.transform, 1);
        for (float i = 0; i < 0.25f; i += Time.deltaTime)
        {
            // Closes the mouth in 0.25 s. Ease-in-cubic keeps it mostly open at first and then
            // shuts it fast: at i = 0.125 the eased value is 0.125, so the weight is 87.5.
            smr_mouth.SetBlendShapeWeight(0, 100f - EasingFunction.EaseInCubic(0, 1, i / 0.25f) * 100f);            
            yield return null;
        }
        // The mesh is swapped only after the mouth is shut, which hides the tooth on the frog
        // while the physical tooth is shown in its place.
        smr_mouth.sharedMesh = mesh_toothless;
        ScreenEffects.S.LaunchPuffParticle(pos_toothOnMouth.position);
        objCatch_tooth.gameObject.SetActive(true);
        piku.LookIntenselyAt(rb_tooth.transform);
        LevelSpecific.S.PikuCam.Shake(0.30f, 2);
        // Steps by fixedDeltaTime and waits for each physics step, because MovePosition on a
        // Rigidbody2D is applied during the physics update. The bounce-eased move takes 0.4 s of
        // physics time.
        for (float i = 0; i < 0.4f; i += Time.fixedDeltaTime)
        {
            rb_tooth.MovePosition(Vector2.LerpUnclamped(pos_toothOnMouth.position, pos_toothOnGround.position, EasingFunction.EaseOutBounce(0, 1, i / 0.4f)));
            yield return Yields.WaitForFixedUpdate;
        }
        // The loop stops with the fraction just under 1, so the tooth is snapped exactly onto the
        // ground point.
        rb_tooth.MovePosition(pos_toothOnGround.position);
        objCatch_tooth.collido.enabled = true;
        piku.LookStopIntense();
        piku.PlayerInput();
        #endregion

        // Polls every frame, first for the tooth's Collected flag and then until the inventory is
        // no longer adding an object, so the door scene never starts while the pickup is still
        // playing.
        while (!objCatch_tooth.Collected)
            yield return null;

        while (InventoryManager.S.isAddingObject)
            yield return null;

        piku.BehaviorStart_StickToWithOrientation(pos_doorShow);
        yield return Yields.WaitForASec;
        piku.LookIntenselyAt(doorScript.actionModule.SelfTransform);
        LevelSpecific.S.PikuCam.StartShake(0.25f);

        var SP_Rumble = GameManager.SoundSystem.PlayW_SFX(SFX_Rumble, 1);
        GameManager.SoundSystem.PlayW_SFX(SFX_OnDoorOpen, rb_door.transform, 1);

        // The sound handle and the rumble handle are both kept so the two loops can be stopped
        // once the door is up.
        var RI = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_door);

        particles_door.Play();

        for (float i = 0; i < 2.5f; i += Time.deltaTime)
        {
            // Linear slide over 2.5 s. At i = 1.25 the door is halfway between the hidden and
            // shown points.
            rb_door.position = Vector2.Lerp(pos_doorHidden.position, pos_doorShow.position, i / 2.5f);
            yield return null;
        }

        // Snapped to the final position because the loop ends before reaching fraction 1. The door
        // action is enabled only once the door is in place.
        rb_door.position = pos_doorShow.position;
        doorScript.actionModule.enabled = true;
        particles_door.Stop();
        LevelSpecific.S.PikuCam.StopShake();

        SP_Rumble.Stop();
        RI.Stop();

        yield return Yields.WaitForASemiSec;
        piku.LookStopIntense();
        piku.PlayerInput();

        DataManager.Set("FOREST_TempleDone", true);
    }
}
