/*
 * Makes the two faces watch whichever NPC the action module targets and installs a custom dialogue
 * coroutine. After the dialogue, choice 1 ends the sequence. Any other choice walks the listener
 * to the worms' water target, pushes the worms upward and, two seconds later, transitions to
 * nextScene.
 */
using System.Collections;
using UnityEngine;

public class Lake_WormsBeforeBoss : MonoBehaviour
{
    public Lake_Boss_Worms worms;
    public ActionModule am;
    public dialogueModule dm;
    public NewFace faceL;
    public NewFace faceR;
    public SceneSO nextScene;



    private void Start()
    {
        am.Event_OnTargeted += OnTargeted;
        am.Event_OnUntargeted += OnUntargeted;

        dm.customCoroutineDial = _LaunchDialogue;
        dm.isEnabled = true;
    }


    private void OnTargeted(NPC target, int param)
    {
        faceL.LookIntense(target.Face.eyes.wrapper);
        faceR.LookIntense(target.Face.eyes.wrapper);
    }


    private void OnUntargeted(NPC target, int param)
    {
        faceL.StopLookingAt(target.Face.eyes.wrapper);
        faceR.StopLookingAt(target.Face.eyes.wrapper);
    }


    private IEnumerator _LaunchDialogue(NPC listener)
    {
        DialogueManager.S.LaunchDialogue(dial_askBoss, dm, listener);

        // Waits for the dialogue to finish, so LastChoice holds this dialogue's answer.
        while (DialogueManager.S.isPlaying) {
            yield return null;
        }

        if (DialogueManager.S.LastChoice == 1) {
            yield break;
        }

        listener.WalkTo(worms.waterTarget, direction.none);

        while (!listener.onTarget) {
            yield return null;
        }

        // This push lasts only while Lake_Boss_Worms has verticalSin off, since its FixedUpdate
        // otherwise resets the velocity.
        worms.rb.velocity = Vector2.up * 4f;
        yield return Yields.WaitFor2Secs;
        TransitionModule.S.SceneTransition_Smooth(nextScene, true, TransitionType.SWIPE_UP, 1.3f);
    }


    //================================================================================
    // Dialogue
    //================================================================================

    private static readonly dialogueSegment dial_askBoss = new dialogueSegment("boss_ready", dialogueType.SceneSpecific);
}
