/*
 * Replaces the door's squash animation with a fade: the NPC walks to the door and, for Piku, waits
 * for still legs, then the door material's alpha rises from 0 to 1 while the screen transition
 * runs. For TO_SCENE it starts a smooth scene transition and ends after the fade. For other types
 * it waits for the transition, teleports to LinkedDoor, applies the house enter or exit camera
 * state based on ToHouse, hides the door again and reopens the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public class Door_FadingDoor : Door
{
    Material doorMaterial;
    Color doorMatColor;
    public override void Start()
    {
        base.Start();

        // Reading `material` gives this renderer its own instance; assigning it back as shared
        // keeps later alpha edits from reaching other doors that use the source material.
        doorMaterial = doorRenderer.material;
        doorRenderer.sharedMaterial = doorMaterial;

        doorMatColor = doorMaterial.color;
    }
    
    public override IEnumerator _Open(NPC npc)
    {
        // Unlike the base sequence, the NPC's layers and goingThroughDoor flag are left untouched
        // here.
        actionModule.enabled = false;

        npc.WalkTo(doorRenderer.bounds.center);

        //Wait for NPC to reach target
        while (!npc.onTarget)
        {
            yield return null;
        }

        float openDuration = .5f;

        yield return Yields.WaitForASemiSec;

        //if the npc is piku, wait until his legs are still to avoid bugging movement
        if (npc == LevelSpecific.S.Piku)
        {
            while (!LevelSpecific.S.Piku.legSystem.AreLegsStill())
            {
                yield return null;
            }
        }

        // The scene transition is started before the fade, and the coroutine ends right after it
        // without the control and action-module steps at the end.
        if (DoorType == DoorTypeEnum.TO_SCENE)
        {
            TransitionModule.S.SceneTransition_Smooth(NextScene.SceneName, true, 1.3f, TransitionModule.S.GetTransition(TransitionEnter), null);
            npc.SetDepth(doorHoleTransform.position.z - .15f);

            //Fade in
            float timer = 0;
            while(timer < openDuration)
            {
                // Alpha grows linearly: after 0.25 s of the 0.5 s fade it is 0.5.
                doorMatColor.a = timer / (openDuration);
                doorMaterial.color = doorMatColor;
                yield return null;
                timer += Time.deltaTime;
            }
            doorMatColor.a = 1f;
            doorMaterial.color = doorMatColor;
            yield break;
        }
        else
        {
            TransitionModule.S.Close(1f, TransitionModule.S.GetTransition(TransitionEnter), null);

            float npcBodyZ = npc.bodyTransform.position.z;
            npc.SetDepth(doorHoleTransform.position.z - .15f); 

            //Fade in
            float timer = 0;
            while (timer < openDuration)
            {
                doorMatColor.a = timer / (openDuration);
                doorMaterial.color = doorMatColor;
                yield return null;
                timer += Time.deltaTime;
            }
            doorMatColor.a = 1f;
            doorMaterial.color = doorMatColor;

            while (TransitionModule.S.isPlaying) { yield return null; }

            npc.WalkTo(LinkedDoor.doorHoleRenderer.bounds.center);
            LevelSpecific.S.PikuCam.ClearCamBounds();
            npc.Teleport(LinkedDoor.doorHoleRenderer.bounds.center, true, true);
            yield return Yields.WaitForASemiSec;

            // The house state follows only whether ToHouse is set, not DoorType: a set house is
            // entered, otherwise the current house is left.
            if (ToHouse)
            {
                LevelSpecific.S.PikuCam.useWorldBounds = false;
                if (ToHouse.camBounds)
                {
                    LevelSpecific.S.PikuCam.InstantBounds(ToHouse.camBounds);
                }
                else
                {
                    LevelSpecific.S.PikuCam.InstantMove(npc.bodyTransform.position);
                }
                npc.CurrentHouse = ToHouse;
                ToHouse.OnEnter(npc);
            }
            else
            {
                if (npc.CurrentHouse)
                {
                    LevelSpecific.S.PikuCam.useWorldBounds = true;
                    npc.CurrentHouse.OnExit(npc);
                    npc.CurrentHouse = null;
                    LevelSpecific.S.PikuCam.InstantMove(npc.bodyTransform.position);
                    LevelSpecific.S.PikuCam.ResetToStartSize();
                }
            }
            npc.SetDepth(npcBodyZ);

            // The door is made invisible again while the screen is still covered, ready for the
            // next use.
            doorMatColor.a = 0f;
            doorMaterial.color = doorMatColor;

            yield return Yields.WaitForASec;
            TransitionModule.S.Open(1f, TransitionModule.S.GetTransition(TransitionExit), null, null);

            while (TransitionModule.S.isPlaying) { yield return null; }
        }



        npc.PlayerInput();
        actionModule.enabled = true;
    }

    



}
