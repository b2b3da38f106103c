/*
 * Moves Piku between two linked air vents in one scripted coroutine. An activation from the action
 * module starts _Launch, which locks both vents and slides Piku into this vent's hole while both
 * grids open. It then fades Piku out, shifts Piku and the camera by the offset between the two
 * holes, fades Piku back in and closes the grids. Both vents' action modules stay disabled until
 * the grids have closed, so a second launch cannot start mid-transfer.
 */
using UnityEngine;
using System.Collections;

public class HQ_AirVent : MonoBehaviour
{
    public ActionModule am;
    public HQ_AirVent_CameraManager cameraManager;
    public HQ_AirVent Linked_AirVent;
    public Transform transform_Hole;
    public Transform transform_Grid;
    public CamBounds camBounds;
    public SFX_Object SFX_OnOpen;

    static Vector3 pos_gridClosed = new Vector3(0,00,0);
    static Vector3 pos_gridOpen = new Vector3(0,1.2f, 0);
    static float duration_open = 0.2f;
    static float duration_close = 0.2f;

    public CamBounds selfCamBounds;

    void Start()
    {
        am.Event_Activation += Activate;
    }



    void Activate(NPC arg1, int arg2)
    {
        // Only Piku can use the vent; an activation by any other NPC is ignored.
        if (arg1 != LevelSpecific.S.Piku) return;
        StartCoroutine(_Launch(LevelSpecific.S.Piku));
    }

    public void OnTargeted(NPC npc, int param)
    {
    }
    public void OnUntargeted(NPC npc, int param)
    {
    }

    public IEnumerator _Launch(Piku piku)
    {
        // Disables both ends, so neither vent can start another launch until the Enable calls at
        // the end.
        am.Disable();
        Linked_AirVent.am.Disable();
        cameraManager.canPikuBeDetected = false;
        piku.CustomBehavior(null);
        piku.legSystem.TuckIn(true);
        float rotOnStart = piku.bodyRb.rotation;
        Vector2 posOnStart = piku.bodyRb.position;
        // Physics is paused so gravity and collisions do not fight the scripted MovePosition and
        // MoveRotation calls below; it is restored only after Piku has faded back in.
        piku.bodyRb.isKinematic = true;
        piku.bodyRb.velocity = Vector2.zero;
        piku.bodyRb.angularVelocity = 0;


        GameManager.SoundSystem.PlayW_SFX(SFX_OnOpen,transform_Hole.position);

        // Both vents' grids share one eased position, so they open in step. The loop ends before i
        // reaches the duration, so Piku's body is snapped onto the hole afterwards.
        for (float i = 0; i < duration_open; i+=Time.deltaTime)
        {
            Transform t = transform_Grid;
            Vector3 end = Vector3.Lerp(pos_gridClosed, pos_gridOpen, EasingFunction.EaseOutQuart(0f, 1f, i / duration_open));
            Linked_AirVent.transform_Grid.localPosition = end;
            t.localPosition = end;
            piku.bodyRb.MovePosition(Vector2.Lerp(posOnStart, transform_Hole.position, EasingFunction.EaseInOutSine(0,1,i/duration_open)));
            piku.bodyRb.MoveRotation(Mathf.LerpAngle(rotOnStart, 0, EasingFunction.EaseOutQuad(0, 1, i / duration_open)));
            yield return null;
        }
        piku.bodyRb.position = transform_Hole.position;
        piku.bodyRb.rotation = 0;
        for (float i = 0; i < 0.1f; i += Time.deltaTime)
        {
            piku.Fading_SetLerp(i / 0.1f);
            yield return null;
        }
        piku.Fading_SetLerp(1);
        // This is the offset from this hole to the linked hole, flattened to the XY plane. Piku,
        // the camera rig and the flash all use the same vector, so Piku keeps the same framing at
        // the other end.
        Vector3 difference = Linked_AirVent.transform_Hole.position - transform_Hole.position;
        difference.z = 0;

        cameraManager.Flash(-difference);
        piku.Teleport(piku.bodyTransform.position + difference,false,true);

        // The departure side's camera bounds are dropped, and the linked vent's bounds (if any)
        // are registered before the camera jumps.
        LevelSpecific.S.PikuCam.ClearCamBounds();
        if (Linked_AirVent.camBounds) Linked_AirVent.camBounds.ForceRegister();

        LevelSpecific.S.PikuCam.InstantMove(LevelSpecific.S.PikuCam.camRig.position + difference,false);


        // Piku stays hidden until the camera manager component disables itself.
        while (cameraManager.enabled)
        {
            yield return null;
        }

        for (float i = 0; i < 0.2f; i += Time.deltaTime)
        {
            piku.Fading_SetLerp(1-(i / 0.2f));
            yield return null;
        }
        piku.Fading_SetLerp(0);


        piku.PlayerInput();
        cameraManager.canPikuBeDetected = true;
        piku.legSystem.TuckIn(false);
        for (int i = 0; i < piku.legSystem.legs.Length; i++)
            piku.legSystem.legs[i].shouldBend = true;
        piku.bodyRb.isKinematic = false;

        // Both grids stay open for a short wait after Piku regains control, then close.
        yield return Yields.WaitForASemiSec;

        for (float i = 0; i < duration_close; i += Time.deltaTime)
        {
            Transform t = transform_Grid;
            Vector3 end = Vector3.Lerp(pos_gridOpen, pos_gridClosed, EasingFunction.EaseOutQuart(0f, 1f, i / duration_close));
            Linked_AirVent.transform_Grid.localPosition = end;
            t.localPosition = end;
            yield return null;
        }
        am.Enable();
        Linked_AirVent.am.Enable();
    }
}
