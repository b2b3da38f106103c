/*
 * Plays the scripted cutscenes for the first visit to the base, as one coroutine that branches on
 * the main story segment number. Segment 21 plays a welcome with three greeting villagers, camera
 * work included, and then moves the story to segment 22. Segment 22 plays a guided tour by three
 * other villagers and ends by moving to segment 23 and starting the linked mission event behind a
 * screen transition. The two checks run in sequence, so if the current segment reads 22 after the
 * first block, the tour follows in the same run. When neither block runs, the greeting villagers
 * are removed and the mission event is started directly.
 */
using System.Collections;
using UnityEngine;
using Pikuniku.Event;

public class Event_Metro_FirstVisit : EventScript {

    /// <summary>
    /// The player character; every dialogue, walk and look step below is timed around it.
    /// </summary>
    public Piku piku;
    /// <summary>
    /// The three Welcome_ villagers act only in segment 21 and are destroyed once segment 22 or a
    /// later segment is reached; the plain Villager1 to Villager3 run the segment 22 tour.
    /// </summary>
    public Villager Welcome_Villager1,
                    Welcome_Villager2,
                    Welcome_Villager3,
                    Villager1,
                    Villager2,
                    Villager3;
    /// <summary>
    /// Trigger_FirstEncounter starts the segment 21 scene and Trigger_StartVisit starts the segment
    /// 22 scene, each once Piku is inside it.
    /// </summary>
    public EventTrigger Trigger_FirstEncounter,
                        Trigger_StartVisit;
    /// <summary>
    /// Walk targets: Pos_WelcomePiku for Piku in the welcome, Pos_ToTheDoor for the greeters
    /// leaving, and Pos_BriefingRoom then Pos_NearStairs as the two tour stops.
    /// </summary>
    public Transform Pos_WelcomePiku,
                     Pos_ToTheDoor,
                     Pos_BriefingRoom,
                     Pos_NearStairs;

    /// <summary>
    /// Its action module is disabled when the tour starts and enabled again at the briefing room
    /// stop.
    /// </summary>
    public Door Door_InsideBase;
    public Event_Metro_MissionForest MissionEvent;
    public MeshRenderer Renderer_Darkness;
    public CamBounds CamBounds_elBunko;

    /// <summary>
    /// Each segment is looked up by its string key as scene-specific dialogue; being static
    /// readonly, all instances share one set.
    /// </summary>
    readonly static dialogueSegment dial_welcome1 = new dialogueSegment("welcome1", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome2 = new dialogueSegment("welcome2", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome3 = new dialogueSegment("welcome3", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome4 = new dialogueSegment("welcome4", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome5 = new dialogueSegment("welcome5", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome6 = new dialogueSegment("welcome6", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome7 = new dialogueSegment("welcome7", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome8 = new dialogueSegment("welcome8", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome9 = new dialogueSegment("welcome9", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome10 = new dialogueSegment("welcome10", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome11 = new dialogueSegment("welcome11", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_welcome12 = new dialogueSegment("welcome12", dialogueType.SceneSpecific);

    /// <summary>
    /// Keys visit1 to visit23 for the tour; the coroutine plays them in its own order, not always
    /// by number.
    /// </summary>
    readonly static dialogueSegment dial_visit1 = new dialogueSegment("visit1", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit2 = new dialogueSegment("visit2", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit3 = new dialogueSegment("visit3", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit4 = new dialogueSegment("visit4", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit5 = new dialogueSegment("visit5", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit6 = new dialogueSegment("visit6", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit7 = new dialogueSegment("visit7", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit8 = new dialogueSegment("visit8", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit9 = new dialogueSegment("visit9", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit10 = new dialogueSegment("visit10", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit11 = new dialogueSegment("visit11", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit12 = new dialogueSegment("visit12", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit13 = new dialogueSegment("visit13", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit14 = new dialogueSegment("visit14", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit15 = new dialogueSegment("visit15", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit16 = new dialogueSegment("visit16", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit17 = new dialogueSegment("visit17", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit18 = new dialogueSegment("visit18", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit19 = new dialogueSegment("visit19", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit20 = new dialogueSegment("visit20", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit21 = new dialogueSegment("visit21", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit22 = new dialogueSegment("visit22", dialogueType.SceneSpecific);
    readonly static dialogueSegment dial_visit23 = new dialogueSegment("visit23", dialogueType.SceneSpecific);

    /// <summary>
    /// Segment checks come first, then per-segment one-time setup tracked by the local
    /// hasBeenSetup, which also decides whether the fallback at the end runs.
    /// </summary>
    public override IEnumerator EventsCoroutine () {

        bool hasBeenSetup = false;

        // Welcome scene: it waits at the trigger, plays the greeting, zooms the camera on
        // Welcome_Villager3 and sends the greeters out through the door.
        if (MainStory_Manager.S.CurrentSegment == 21) {
            
            // hasBeenSetup starts false in every run, so this setup always runs on entry to
            // segment 21.
            if(!hasBeenSetup) {
                LookingHelpers.MakeThemAllLookIntensely(piku, Welcome_Villager1, Welcome_Villager2, Welcome_Villager3);
                Renderer_Darkness.enabled = true;
                hasBeenSetup = true;
            }

            yield return Trigger_FirstEncounter.WaitUntilInside(piku);

            piku.LookIntenselyAt(Welcome_Villager1);
            yield return Welcome_Villager1._WaitForDialogue(dial_welcome1, piku, DialMove.Listener);
            piku.WalkTo(Pos_WelcomePiku, direction.right);

            // WalkTo only starts the walk; this loop holds the scene one frame at a time until
            // Piku reaches Pos_WelcomePiku.
            while (!piku.onTarget) { yield return null; }

            yield return Welcome_Villager1._WaitForDialogue(dial_welcome2, piku, DialMove.None);
            
            // The first two greeters turn to Welcome_Villager3 and react with jump and surprise,
            // together with Piku, before it speaks.
            Welcome_Villager1.BehaviorStart_StickToWithOrientation(Welcome_Villager3.bodyTransform);
            Welcome_Villager2.BehaviorStart_StickToWithOrientation(Welcome_Villager3.bodyTransform);
            LookingHelpers.MakeThemAllLookIntensely(Welcome_Villager3, Welcome_Villager1, Welcome_Villager2);

            Welcome_Villager1.Jump(2.0f);
            Welcome_Villager2.Jump(2.0f);
            Welcome_Villager1.Act(expressionEnum.surprised, 0.5f);
            Welcome_Villager2.Act(expressionEnum.surprised, 0.5f);

            piku.Jump(2.0f);
            piku.Act(expressionEnum.surprised, 0.5f);
            
            yield return Welcome_Villager3._WaitForDialogue(dial_welcome3, piku, DialMove.None);

            Welcome_Villager3.LookStopIntense();

            {
                // Manual zoom over 0.4 seconds. The size follows a spring easing through
                // LerpUnclamped, so it can overshoot 1.25 before settling, while the position uses
                // twice the factor, so it reaches the face halfway through (i = 0.2 gives 0.2 /
                // 0.4 * 2 = 1) and Vector3.Lerp holds it there.
                float zoomDuration = 0.4f;
                float zoomOnStart = LevelSpecific.S.PikuCam.camComp.orthographicSize;
                Vector3 posOnStart = LevelSpecific.S.PikuCam.camRig.position;
                // Stops the camera's own follow logic from fighting the loop; it is handed back
                // after dial_welcome4.
                LevelSpecific.S.PikuCam.isManual = true;

                for (float i = 0; i <= zoomDuration; i += Time.deltaTime)
                {
                    float lerpFactor = i / zoomDuration;
                    LevelSpecific.S.PikuCam.camComp.orthographicSize = Mathf.LerpUnclamped(zoomOnStart, 1.25f, EasingFunction.Spring(0, 1f, lerpFactor));
                    Vector3 newPos = Vector3.Lerp(posOnStart, Welcome_Villager3.Face.selfTransform.position, lerpFactor * 2);
                    // Keeps the rig's depth so only x and y move toward the face.
                    newPos.z = LevelSpecific.S.PikuCam.camRig.position.z;
                    LevelSpecific.S.PikuCam.camRig.position = newPos;

                    yield return null;
                }
                // The loop may end with i short of 0.4, so the final size and position are set
                // exactly here.
                LevelSpecific.S.PikuCam.camComp.orthographicSize = 1.25f;
                LevelSpecific.S.PikuCam.camRig.position = new Vector3(Welcome_Villager3.Face.selfTransform.position.x, Welcome_Villager3.Face.selfTransform.position.y, LevelSpecific.S.PikuCam.camRig.position.z);
            }

            // Made kinematic so the body stays put under the close-up while the offset bubble is
            // shown, and released two seconds after the camera returns.
            Welcome_Villager3.bodyRb.isKinematic = true;
            // Shifts the dialogue bubble for the zoomed framing, then resets it to zero right
            // after this line so later dialogue uses the default spot.
            Welcome_Villager3.dialogueModule.CustomOffset = new Vector3(-0.5f, -1.5f, 0);
            yield return Welcome_Villager3._WaitForDialogue(dial_welcome4, piku, DialMove.NoneAndNoDirection);
            Welcome_Villager3.dialogueModule.CustomOffset = Vector3.zero;

            LevelSpecific.S.PikuCam.isManual = false;

            yield return Yields.WaitFor2Secs;
            Welcome_Villager3.bodyRb.isKinematic = false;

            //all set back to normal
            Welcome_Villager3.LookIntenselyAt(piku);
            yield return Welcome_Villager2._WaitForDialogue(dial_welcome5, Welcome_Villager3, DialMove.None);
            yield return Welcome_Villager1._WaitForDialogue(dial_welcome6, Welcome_Villager3, DialMove.None);
            yield return Welcome_Villager3._WaitForDialogue(dial_welcome7, Welcome_Villager1, DialMove.None);
            yield return Welcome_Villager1._WaitForDialogue(dial_welcome8, Welcome_Villager3, DialMove.None);
            yield return Welcome_Villager2._WaitForDialogue(dial_welcome9, Welcome_Villager1, DialMove.None);
            yield return Welcome_Villager1._WaitForDialogue(dial_welcome10, Welcome_Villager2, DialMove.None);

            // From here on, the speaker and the greeters turn and react among themselves, and then
            // toward Piku.
            Welcome_Villager1.BehaviorStart_StickToWithOrientation(piku.bodyTransform);

            yield return Welcome_Villager1._WaitForDialogue(dial_welcome11, piku, DialMove.None);

            Welcome_Villager2.BehaviorStart_StickToWithOrientation(Welcome_Villager1.bodyTransform);
            Welcome_Villager2.LookIntenselyAt(Welcome_Villager1);
            Welcome_Villager2.Jump(1.0f);
            Welcome_Villager3.Jump(1.0f);
            Welcome_Villager2.Act(expressionEnum.surprised, 0.5f);
            Welcome_Villager3.Act(expressionEnum.surprised, 0.5f);

            yield return Welcome_Villager1._WaitForDialogue(dial_welcome12, piku, DialMove.None);

            // Leaving chain: Welcome_Villager3 leads to Pos_ToTheDoor, Welcome_Villager2 follows
            // it and Welcome_Villager1 follows Welcome_Villager2.
            Welcome_Villager3.WalkTo(Pos_ToTheDoor, direction.right);
            Welcome_Villager2.BehaviorStart_Follow(Welcome_Villager3);
            Welcome_Villager1.BehaviorStart_Follow(Welcome_Villager2);

            LookingHelpers.MakeThemAllLookIntensely(Pos_ToTheDoor, Welcome_Villager1, Welcome_Villager2, Welcome_Villager3);

            // Welcome_Villager1 is last in the chain, so once its bounds, legs included, are off
            // camera the whole group has left the view.
            while (LevelSpecific.S.PikuCam.IsVisible(Welcome_Villager1.BoundsWithLegs)) { yield return null; }

            // The story moves to 22 before control returns to the player, so the check below can
            // go straight into the tour.
            MainStory_Manager.S.StartNewSegment(22);
            piku.LookStopIntense();
            piku.PlayerInput();
        }
        if (MainStory_Manager.S.CurrentSegment == 22) {

            // Reached with hasBeenSetup still false only when the run began at segment 22; coming
            // from the welcome block the darkness is already on.
            if(!hasBeenSetup) {
                Renderer_Darkness.enabled = true;
                hasBeenSetup = true;
            }

            // The greeters are removed whether or not the welcome just played.
            Welcome_Villager1.Destroy();
            Welcome_Villager2.Destroy();
            Welcome_Villager3.Destroy();
            
            LookingHelpers.MakeThemAllLookIntensely(piku, Villager1, Villager2, Villager3);

            yield return Trigger_StartVisit.WaitUntilInside(piku);

            // The door cannot be used during the tour; it is enabled again at the briefing room
            // stop.
            Door_InsideBase.actionModule.Disable();

            piku.BehaviorStart_StickTo(direction.none);

            // Waits first for the screen to stop being closed and then for any transition to
            // finish playing, with one more frame after that, before the first line.
            while(TransitionModule.S.isClosed) { yield return null; }
            while(TransitionModule.S.isPlaying) { yield return null; }

            yield return null;

            // Piku is held in place again after the wait and after the first line.
            piku.BehaviorStart_StickTo(direction.none);

            yield return Villager1._WaitForDialogue(dial_visit1, piku, DialMove.None);

            piku.BehaviorStart_StickTo(direction.none);

            piku.Jump(1.0f);
            Villager2.Jump(1.0f);
            Villager1.Jump(1.0f);
            piku.Act(expressionEnum.surprised, 0.5f); Villager1.Act(expressionEnum.surprised, 0.5f); Villager2.Act(expressionEnum.surprised, 0.5f);

            Villager3.LookStopIntense();
            LookingHelpers.MakeThemAllLookIntensely(Villager3, piku, Villager2, Villager1);

            yield return Villager3._WaitForDialogue(dial_visit2, piku, DialMove.None);

            Villager1.Act(expressionEnum.passive); Villager2.Act(expressionEnum.passive);
            piku.LookIntenselyAt(Villager2);
            // Piku turns to face each tour villager as that villager speaks.
            piku.BehaviorStart_StickToWithOrientation(Villager2.bodyTransform);

            yield return Villager2._WaitForDialogue(dial_visit3, Villager3, DialMove.None);

            piku.LookIntenselyAt(Villager1);
            piku.BehaviorStart_StickToWithOrientation(Villager1.bodyTransform);

            yield return Villager1._WaitForDialogue(dial_visit4, Villager3, DialMove.None);

            yield return Yields.WaitForASec;

            yield return Villager3._WaitForDialogue(dial_visit5, piku, DialMove.NoneAndNoDirection);

            Villager1.Act(expressionEnum.none); Villager2.Act(expressionEnum.none);
            LookingHelpers.MakeThemAllLookIntensely(piku, Villager1, Villager2, Villager3);
            piku.LookIntenselyAt(Villager1);

            yield return Villager1._WaitForDialogue(dial_visit6, piku, DialMove.None);
            yield return Villager2._WaitForDialogue(dial_visit7, piku, DialMove.None);

            // Move to the briefing room: Villager3 leads, Villager1 follows it, Piku follows
            // Villager1 and Villager2 follows Piku.
            LookingHelpers.MakeThemAllLookIntensely(Pos_BriefingRoom, piku, Villager1, Villager2, Villager3);
            
            Villager3.WalkTo(Pos_BriefingRoom, direction.right);
            Villager1.BehaviorStart_Follow(Villager3);
            piku.BehaviorStart_Follow(Villager1);
            Villager2.BehaviorStart_Follow(piku);

            // It waits for the leader to arrive and then for Villager2, the last in the chain,
            // before placing everyone.
            while (!Villager3.onTarget) { yield return null; }
            while (!Villager2.onTarget) { yield return null; }

            LookingHelpers.MakeThemAllLookIntensely(piku, Villager1, Villager2, Villager3);
            
            piku.LookIntenselyAt(Villager1);
            // On arrival the villagers and Piku are held in place, each facing the side passed to
            // StickTo.
            Villager1.BehaviorStart_StickTo(direction.left);
            Villager2.BehaviorStart_StickTo(direction.right);
            Villager3.BehaviorStart_StickTo(direction.left);
            piku.BehaviorStart_StickTo(direction.right);

            Door_InsideBase.actionModule.Enable();

            yield return Villager1._WaitForDialogue(dial_visit8, piku, DialMove.None);
            yield return Villager2._WaitForDialogue(dial_visit9, piku, DialMove.None);
            yield return Villager1._WaitForDialogue(dial_visit10, piku, DialMove.None);
            
            LookingHelpers.MakeThemAllLookIntensely(Pos_NearStairs, piku, Villager1, Villager2, Villager3);

            // One frame passes after the look change before the second walk is started.
            yield return null;

            // Same follow chain and arrival wait as at the briefing room, this time to
            // Pos_NearStairs.
            Villager3.WalkTo(Pos_NearStairs, direction.right);
            Villager1.BehaviorStart_Follow(Villager3);
            piku.BehaviorStart_Follow(Villager1);
            Villager2.BehaviorStart_Follow(piku);

            while (!Villager3.onTarget) { yield return null; }
            while (!Villager2.onTarget) { yield return null; }

            LookingHelpers.MakeThemAllLookIntensely(piku, Villager1, Villager2, Villager3);

            piku.LookIntenselyAt(Villager1);
            Villager1.BehaviorStart_StickTo(direction.left);
            Villager2.BehaviorStart_StickTo(direction.right);
            Villager3.BehaviorStart_StickTo(direction.left);
            piku.BehaviorStart_StickTo(direction.right);

            // Stair-side conversation; keys are played from visit11 through visit23 in the order
            // written here.
            yield return Villager1._WaitForDialogue(dial_visit11, piku, DialMove.None);
            yield return Villager3._WaitForDialogue(dial_visit12, piku, DialMove.None);
            yield return Villager1._WaitForDialogue(dial_visit13, piku, DialMove.None);
            yield return Villager2._WaitForDialogue(dial_visit16, piku, DialMove.None);
            yield return Villager1._WaitForDialogue(dial_visit17, piku, DialMove.None);
            yield return Villager3._WaitForDialogue(dial_visit18, piku, DialMove.None);
            yield return Villager2._WaitForDialogue(dial_visit19, piku, DialMove.None);
            yield return Villager1._WaitForDialogue(dial_visit20, piku, DialMove.None);
            yield return Villager2._WaitForDialogue(dial_visit21, piku, DialMove.None);
            yield return Villager3._WaitForDialogue(dial_visit22, piku, DialMove.None);
            yield return Villager1._WaitForDialogue(dial_visit23, piku, DialMove.None);

            //end of segment
            TransitionModule.S.Close(1.0f);
            yield return Yields.WaitForASec;
            LevelSpecific.S.Piku.LookStopIntense();
            MainStory_Manager.S.StartNewSegment(23);
            MissionEvent.StartEvent();
            yield return Yields.WaitForASemiSec;
            TransitionModule.S.Open(1.0f);
            yield return Yields.WaitForASec;
            piku.PlayerInput();
        }

        // Runs only when neither block ran, meaning any other segment: the greeters are removed
        // and the mission event is started without any cutscene.
        if (!hasBeenSetup) {
            Welcome_Villager1.Destroy();
            Welcome_Villager2.Destroy();
            Welcome_Villager3.Destroy();
            MissionEvent.StartEvent();
        }

        yield break;
    }
}
