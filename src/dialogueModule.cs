/*
 * Gives an object a voice in the dialogue system: it registers with its action module so
 * activation launches a dialogue and targeting requires something to say. It picks the segment to
 * say, which is the first-encounter one or a random entry from segmentList, unless a custom
 * coroutine replaces the dialogue. It also supplies the collider and points that speech bubbles
 * track. The voice data, pitch and expressions come from the assigned NPC when one exists and from
 * this module's own fields otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

[Serializable]
public class dialogueModule : MonoBehaviour, IUITrackable
{
    public ActionModule actionModule;

    [Space]
    //In case the collider2D is set in a masked game object (face etc.), let us specify the true collider2D to use for NPC.
    [Tooltip("Has priority")]
    public Collider2D CustomCollider;

    //RESOURCES
    [AutoFind(typeof(NPC))]
    public NPC talker;
    [AutoFind(typeof(Collider2D), true)]
    public Collider2D collido;

    //DIALOGUE PARAMETERS
    [HideIf("NPCAssigned")]
    public Pikuniku.TextToSpeech.SpeechData speechData;

    /// <summary>
    /// Hides the module's own voice settings in the inspector when an NPC supplies them.
    /// </summary>
    private bool NPCAssigned => talker;

    [Space]
    [Header("Bubble parameters")]
    public Vector3 CustomOffset;
    public TrackPosition trackPosition;
    public bool UseCustomBubbleOrigin;
    [ShowIf("UseCustomBubbleOrigin")] public Transform CustomBubbleOrigin;
    public bool UseCustomTalkerOrigin;
    [ShowIf("UseCustomTalkerOrigin")] public Transform CustomTalkerOrigin;

    //DIALOGUES DATA
    [Space]
    public dialogueSegment[] segmentList;
    /// <summary>
    /// When set, activation runs this coroutine instead of a segment; either SetDialogues overload
    /// clears it.
    /// </summary>
    public delegate IEnumerator DialCoroutineDelegate(NPC listener);
    public DialCoroutineDelegate customCoroutineDial = null;

    [Space]
    [Header("Dialogue parameters")]
    
    [Tooltip("Piku if null")]
    public NPC defaultListener = null;
    public DialMove defaultWhoShouldMove;

    //DELEGATES
    public Action Event_SpeechStart;
    public Action Event_SpeechEnd;
    [HideInInspector]
    public bool hasAlreadyTalked = false;

    [HideInInspector]
    public bool alreadyTalkedOnce;
    public dialogueSegment segment_FirstEncounter;

    public System.Action<expressionEnum> Event_Act;

    //MODULE PARAMETERS

    [Header("Module parameters")]
    public bool isEnabled = true;
    [HideIf("NPCAssigned")]
    public float VoicePitch = 1f;

    public void Start()
    {
        if (!actionModule)
            return;

        // Without an action module the module is never activated or checked for targeting.
        actionModule.Event_Activation += LaunchAction;
        actionModule.CanBeTargetCheck += TalkCheck;
    }

    #region EVENTS

    public void OnBubbleStart()
    {
        if (Event_SpeechStart != null)
            Event_SpeechStart();
    }
    public void OnBubbleEnd()
    {
        if (Event_SpeechEnd != null)
            Event_SpeechEnd();
    }

    #endregion

    //GENERAL FUNCTIONS
    public Pikuniku.TextToSpeech.SpeechData GetSpeechData()
    {
        // An NPC without speech data falls back to this module's own data.
        if (talker && talker.SpeechData)
        {
            return talker.SpeechData;
        }
        else
        {
            return speechData;
        }
    }

    public float GetVoicePitch()
    {
        // The NPC's pitch is used whenever an NPC is assigned, even if its speech data came from
        // here.
        if (talker) { return talker.VoicePitch; }
        else { return VoicePitch; }
    }

    #region TRACKING INTERFACE

    public Collider2D talkerCollider
    {
        get
        {
            // Priority: custom collider, then the NPC's body collider, then the found collider.
            if (CustomCollider != null) { return CustomCollider; }
            if (talker != null) { return talker.bodyCollider; }
            if (collido != null) { return collido; }
            return null;
        }
    }

    public Collider2D GetCollider()
    {
        return talkerCollider;
    }


    public Vector3 GetTrackPoint()
    {
        // Top center of the collider plus the offset: a center y of 1 and half-height 0.5 give y
        // 1.5 before the offset.
        return GetCollider().bounds.center + Vector3.up * GetCollider().bounds.extents.y + CustomOffset;
    }

    public Vector3 GetBubbleOrigin()
    {
        if (UseCustomBubbleOrigin)
            return CustomBubbleOrigin.position;
        else
            return GetTrackPoint();
    }

    public Vector3 GetOriginPoint()
    {
        if (UseCustomTalkerOrigin)
            return CustomTalkerOrigin.position;
        else
        {
            // Falls back from the expression module's face, to the NPC's face if it has eyes, to
            // the center of the found collider.
            if(talker != null && talker.expressionModule != null && talker.expressionModule.face != null)
            {
                return talker.expressionModule.face.wrapper.position;
            }
            else if (talker != null && talker.Face != null && talker.Face.eyes != null)
            {
                return talker.Face.wrapper.position;
            }
            else
                return collido.bounds.center;
        }
            
    }


    public ActionTypeEnum GetActionType()
    {
        return ActionTypeEnum.DIALOGUE;
    }

    public TrackPosition GetTrackPosition()
    {
        return trackPosition;
    }

    #endregion

    public void SetDialogues(string segmentID,dialogueType dialType)
    {
        // Replaces the whole list with one new segment and clears the talked flag.
        segmentList = new dialogueSegment[1];
        segmentList[0] = new dialogueSegment(segmentID,dialType);
        hasAlreadyTalked = false;
        customCoroutineDial = null;
    }

    public void SetDialogues(params dialogueSegment[] dialogList)
    {
        // An empty call keeps the current list and only drops the custom coroutine.
        if(dialogList.Length > 0)
        {
            segmentList = dialogList;
            hasAlreadyTalked = false;
        }
        customCoroutineDial = null;
    }

    public bool TalkCheck(NPC npc, int param)
    {
        if (!enabled)
            return false;
        if (!isEnabled)
            return false;
        // A custom coroutine makes the module targetable even with no segments.
        if (customCoroutineDial != null)
            return true;
        if (segment == null)
            return false;

        return true;
    }

    public dialogueSegment segment
    {
        get
        {
            // The first-encounter segment wins while alreadyTalkedOnce is false and its ID is not
            // empty; nothing in this class sets that flag.
            if(alreadyTalkedOnce == false && !string.IsNullOrEmpty(segment_FirstEncounter.ID))
            {
                return segment_FirstEncounter;
            }
            else if (segmentList.Length > 0)
            {
                return GetRandomDialogue();
            }
            else
                return null;
        }
    }

    public dialogueSegment GetRandomDialogue()
    {
        // The integer Range excludes the upper bound, so every index is reachable; the segment
        // getter calls this only when the list is non-empty.
        return segmentList[UnityEngine.Random.Range(0, segmentList.Length)];
    }

    public void LaunchAction(NPC npc, int param)
    {
        SayIt(npc);
    }
    
    public void SayIt(NPC npc)
    {
        // With neither an NPC nor a found collider, there is no speaker to track, so nothing is
        // said.
        if (talker == null & collido == null) { return; }
        
        if (customCoroutineDial != null)
            StartCoroutine(customCoroutineDial(npc));
        else
            DialogueManager.S.LaunchDialogue(segment, this, npc, defaultWhoShouldMove);
    }

        #region EVENTS MESSAGE

    public void Act(expressionEnum expression)
    {
        // An assigned NPC handles expressions itself; otherwise listeners of Event_Act get them.
        if (talker != null)
            talker.Act(expression);
        else if (Event_Act != null)
            Event_Act(expression);
    }

    #endregion
}
