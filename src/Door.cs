/*
 * Makes a door an interaction target: activating it either plays a locked dialogue or runs a
 * coroutine that walks the NPC in, animates the door, plays a screen transition, teleports the NPC
 * to a linked door and sets the camera and house state for the destination. The lock fields chosen
 * by Lock and SetLockedDial decide which dialogue Enter launches. While _Open runs, the action
 * module stays disabled, so the door cannot be triggered again until the exit transition ends.
 * _Open is virtual so that subclasses can swap in their own sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public class Door : MonoBehaviour
{
    

    /// <summary>
    /// TO_HOUSE and TO_DOOR move the NPC to LinkedDoor; TO_SCENE only leads to scene handling in
    /// subclasses, since the base sequence does nothing for it.
    /// </summary>
    public enum DoorTypeEnum { TO_HOUSE,TO_SCENE,TO_DOOR}

    [Space]
    #region Door Inspector

    [Title("References")]
    public ActionModule actionModule;
    public dialogueModule dialogueModule;

    [Space]
    public Transform doorTransform;
    public MeshRenderer doorRenderer;
    public Transform doorHoleTransform;
    public MeshRenderer doorHoleRenderer;

    [Space]
    [Title("Parameters")]
    
    public DoorTypeEnum DoorType;

    /// <summary>
    /// Shown when IsAnotherDoor is true; _Open teleports the NPC to this door's hole when it is
    /// set.
    /// </summary>
    [ShowIf("IsAnotherDoor")]
    public Door LinkedDoor;

    /// <summary>
    /// When left empty on a TO_HOUSE door, passing through is treated as leaving the NPC's current
    /// house.
    /// </summary>
    [ShowIf("DoorType", DoorTypeEnum.TO_HOUSE)]
    public House ToHouse;

    [ShowIf("DoorType", DoorTypeEnum.TO_SCENE)]
    public SceneSO NextScene;

    [ShowIf("DoorType", DoorTypeEnum.TO_DOOR)]
    public bool ShouldUseWorldLimits = false;

    [ShowIf("DoorType", DoorTypeEnum.TO_DOOR)]
    public CamBounds InstantCamBounds;

    [ShowIf("DoorType", DoorTypeEnum.TO_DOOR)]
    public UnityEvent OnEnter;

    [Space]
    [Title("Transition")]

    public TransitionType TransitionEnter;
    public TransitionType TransitionExit;

    [Space]
    [Title("Locked parameters")]
    public bool isLocked;
    public Inventory_Object ObjectNeeded;
    public dialogueSegment CustomLockedDialogue;
    /// <summary>
    /// When false, a locked door gives no feedback at all on activation.
    /// </summary>
    public bool ShouldTalkWhenLocked = true;
    /// <summary>
    /// Chooses the shared locked dialogue over CustomLockedDialogue; SetLockedDial keeps the two in
    /// step.
    /// </summary>
    public bool Locked_UseDefaultDial = true;

    #endregion

    /// <summary>
    /// Drives the inspector visibility of LinkedDoor: true for TO_DOOR and TO_HOUSE, false for
    /// TO_SCENE.
    /// </summary>
    public bool IsAnotherDoor
    {
        get
        {
            if (DoorType == DoorTypeEnum.TO_DOOR || DoorType == DoorTypeEnum.TO_HOUSE)
                return true;
            else
                return false;
        }
    }

    public bool NeedObject
    {
        get
        {
            // Uses Unity's object truth test, so a destroyed item also counts as not needed.
            if (ObjectNeeded)
                return true;
            else
                return false;
        }
    }

    public void SetLockedDial(dialogueSegment dialSegment = null)
    {
        // A null segment switches back to the default dialogue but leaves the old custom one
        // stored.
        if(dialSegment != null)
        {
            Locked_UseDefaultDial = false;
            CustomLockedDialogue = dialSegment;
        }
        else
        {
            Locked_UseDefaultDial = true;
        }
    }

    #region Lock / Unlock

    public void Lock(dialogueSegment dialSegment = null,Inventory_Object Key = null)
    {
        isLocked = true;
        // Passing no key clears any item requirement left from an earlier lock.
        ObjectNeeded = Key;
        SetLockedDial(dialSegment);
    }

    public void Unlock()
    {
        // Only the flag changes; the key and locked dialogue settings stay for the next Lock call.
        isLocked = false;
    }

    #endregion



    #region Init

    public virtual void Start()
    {
        // Activation through the action module is the only entry into Enter.
        actionModule.Event_Activation += Enter;
    }

    #endregion

    /// <summary>
    /// The int parameter from the activation event is not used.
    /// </summary>
    private void Enter(NPC npc, int param)
    {
        if (isLocked)
        {
            LaunchLockedDialogue(npc);
        }
        else
        {
            StartCoroutine(_Open(npc));
        }
    }

    public void LaunchLockedDialogue(NPC npc)
    {
        if (!ShouldTalkWhenLocked) { return; }
        if(Locked_UseDefaultDial)
            DialogueManager.S.LaunchDialogue(GameManager.Common.DoorLockedDial, dialogueModule, npc, DialMove.NoneAndNoDirection);
        else
            DialogueManager.S.LaunchDialogue(CustomLockedDialogue, dialogueModule, npc, DialMove.NoneAndNoDirection);
    }

    #region Manage Transitions

    public virtual IEnumerator _Open(NPC npc)
    {
        // Original layers are saved so they can be restored after the teleport; meanwhile the body
        // is moved to the ignore-raycast layer.
        int npcLayer_rb = npc.bodyRb.gameObject.layer;
        int npcLayer_collider = npc.bodyCollider.gameObject.layer;
        npc.bodyCollider.gameObject.layer = Layers.Integer.OnlyIgnoreRaycast;
        npc.bodyRb.gameObject.layer = Layers.Integer.OnlyIgnoreRaycast;
        npc.goingThroughDoor = true;

        // Blocks new activations for the whole sequence; re-enabled on the last line.
        actionModule.enabled = false;

        npc.WalkTo(doorRenderer.bounds.center);

        //Wait for NPC to reach target
        while (!npc.onTarget)
        {
            yield return null;
        }

        float openDuration = .5f;

        //Open the door
        Vector3 doorScale = Vector3.one;
        float timer = 0;
        // Squashes the door's x scale from 1 to 0 over half a second with ease-out, then snaps to
        // 0 in case the last frame stopped short.
        while (timer < openDuration)
        {
            doorScale.x = Mathf.Lerp(1, 0, EasingFunction.EaseOutQuart(0f, 1f, timer / openDuration));
            doorTransform.localScale = doorScale;
            yield return null;
            timer += Time.deltaTime;
        }
        doorScale.x = 0;
        doorTransform.localScale = doorScale;

        //Get the NPC body z, then move him behind the doorhole wrap (for the minute effect when entering)
        float npcBodyZ = npc.bodyTransform.position.z;
        // Pushes the NPC just behind the door hole so it looks like it steps inside; the saved z
        // is restored after the move.
        npc.SetDepth(doorHoleTransform.position.z - .2f);

        // The transition is started without waiting, so the door closes while the screen darkens;
        // the wait follows after closing.
        TransitionModule.S.Close(1f,TransitionModule.S.GetTransition(TransitionEnter));

        npc.goingThroughDoor = false;

        //Close the door
        timer = 0;
        while (timer < openDuration)
        {
            doorScale.x = Mathf.Lerp(0, 1, EasingFunction.EaseOutQuart(0f, 1f, timer / openDuration));
            doorTransform.localScale = doorScale;
            yield return null;
            timer += Time.deltaTime;
        }
        doorScale.x = 1;
        doorTransform.localScale = doorScale;

        // The teleport and camera change happen only once the screen is fully covered.
        while (TransitionModule.S.isPlaying) { yield return null; }

        if (npc.actionDetector)
        {
            npc.actionDetector.Reset();
        }

        //Then move NPC
        if (LinkedDoor)
        {
            // Camera bounds are cleared before the teleport so the camera is not held in the old
            // area.
            npc.WalkTo(LinkedDoor.doorHoleRenderer.bounds.center);
            LevelSpecific.S.PikuCam.ClearCamBounds();
            npc.Teleport(LinkedDoor.doorHoleRenderer.bounds.center,true,true);
        }
        npc.bodyRb.gameObject.layer = npcLayer_rb;
        npc.bodyCollider.gameObject.layer = npcLayer_collider;

        yield return Yields.WaitForASemiSec;

        switch (DoorType)
        {
            // A set house means entering it: world bounds are turned off and the camera jumps to
            // the house bounds or to the NPC. An empty house field means leaving the current
            // house, if any, and going back to world bounds and the starting camera size.
            case DoorTypeEnum.TO_HOUSE:
                {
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
                        if(npc.CurrentHouse)
                        {
                            LevelSpecific.S.PikuCam.useWorldBounds = true;
                            npc.CurrentHouse.OnExit(npc);
                            npc.CurrentHouse = null;
                            LevelSpecific.S.PikuCam.InstantMove(npc.bodyTransform.position);
                            LevelSpecific.S.PikuCam.ResetToStartSize();
                        }
                    }
                    break;
                }
            case DoorTypeEnum.TO_SCENE:
                {
                    break;
                }
            case DoorTypeEnum.TO_DOOR:
                {
                    // The destination's camera setup comes from this door's own settings, then the
                    // inspector event fires.
                    LevelSpecific.S.PikuCam.useWorldBounds = ShouldUseWorldLimits;
                    if (InstantCamBounds)
                    {
                        LevelSpecific.S.PikuCam.InstantBounds(InstantCamBounds);
                    }
                    else
                    {
                        LevelSpecific.S.PikuCam.InstantMove(npc.bodyTransform.position);
                    }
                    OnEnter.Invoke();
                    break;
                }
        }

        npc.SetDepth(npcBodyZ);
        yield return Yields.WaitForThreeThirdSec;
        yield return TransitionModule.S._Open(1f, TransitionModule.S.GetTransition(TransitionExit));

        // Control goes back to the player only after the exit transition has been waited on.
        npc.PlayerInput();
        if (npc.actionDetector)
        {
            npc.actionDetector.Refresh();
        }
        actionModule.enabled = true;
    }

    #endregion

    void OnDrawGizmosSelected()
    {
        if (LinkedDoor)
            GizmosX.DrawDashedLine(transform.position, LinkedDoor.transform.position,1f,Color.white);
    }
}
