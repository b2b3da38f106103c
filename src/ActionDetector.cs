/*
 * Keeps two pools of interactable modules that registered with this detector, one for actions and
 * one for dialogue, and on a timer picks the nearest usable module in each as the current target.
 * Modules add and remove themselves through their trigger enter and exit handlers, which find this
 * detector through the collider registered in Start. Refresh runs the scans; a scan filters
 * candidates, untargets the old winner, targets the new one, turns the npc's gaze and points a UI
 * key tracker at it. Dialogue is scanned only in cutscene scenes. Update switches the component
 * off once both pools are empty, and registering re-enables it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class ActionDetector : MonoBehaviour
{
    public Piku npc;
    public Collider2D collido;
    public LayerMask AvoidanceLayer;

    /// <summary>
    /// Copied into ScanTimer's duration on every Refresh and timer restart, so changing it takes
    /// effect from the next restart.
    /// </summary>
    public float ScanInterval = 0.15f;
    /// <summary>
    /// Mirrors ActionPool.Count after each register or delete; GetClosestAction returns null at
    /// once when it is zero, and Update uses it with dialogueTotal to decide when to switch off.
    /// </summary>
    [ReadOnly] public int actionTotal = 0;
    [ReadOnly] public int dialogueTotal = 0;

    [Space] public bool CheckForSurroundings = false;
    [Space] public bool ShouldHaveTrackUI = true;
    public ActionModule ActionTarget;
    private NewUIKeyAction _UI_ActionTrack;
    public ActionModule DialogueTarget;
    private NewUIKeyAction _UI_DialogueTrack;
    
    private List<ActionModule> ActionPool = new List<ActionModule>(8);
    private List<ActionModule> DialoguePool = new List<ActionModule>(8);
    private Timer ScanTimer = new Timer() { duration = 0.15f, startTime = -200 };
    /// <summary>
    /// Scratch slot shared by both scans; each scan overwrites it before reading it.
    /// </summary>
    private ActionModule tempTarget;

    /// <summary>
    /// Reused linecast buffer for PathIsClear; LinecastNonAlloc fills at most its three slots, so
    /// only the first three hits are checked.
    /// </summary>
    RaycastHit2D[] PathHit = new RaycastHit2D[3];

    #region SERIES
    public void Start()
    {
        // Lets ActionModule trigger handlers map a collider back to this detector through
        // IsActionDetector, so modules can register or delete themselves here.
        LevelSpecific.S.actionDetectorInScene.Add(collido, this);
        ScanTimer.Start(false);
    }

    /// <summary>
    /// ForceBubble makes a scan re-announce its target even when it has not changed, firing
    /// OnTargeted, the look and the UI track again.
    /// </summary>
    public void Refresh(bool ForceBubble = false)
    {
        ScanForAction(npc, ShouldHaveTrackUI, ForceBubble);

        if(LevelSpecific.S.SceneType == SceneType.CUTSCENE)
            ScanForDialogue(npc, ShouldHaveTrackUI, ForceBubble);

        ScanTimer.duration = ScanInterval;
        // Restarting here pushes back the next scan from Update, so a manual refresh is not
        // followed at once by a timed one.
        ScanTimer.Start(usePreDone: true);

        // Turns Update polling back on; Update switches it off again if both pools are empty.
        enabled = true;
    }

    public void Update()
    {
        // With nothing in either pool there is nothing to target, so polling stops until a
        // Register call or Refresh re-enables the component.
        if(actionTotal == 0 && dialogueTotal == 0)
        {            
            enabled = false;
            return;
        }

        if (ScanTimer.IsDone())
        {
            Refresh();
            ScanTimer.duration = ScanInterval;
            ScanTimer.Start(usePreDone: true);
        }
    }

    #region ACTION
    public void RegisterActionTarget(ActionModule toTrack)
    {
        // A module already in the pool is not added twice, so the pool holds each module at most
        // once; destroyed entries fail the bool check and are skipped.
        for (int a = 0; a < ActionPool.Count; a++)
        {
            if (ActionPool[a])
            {
                if (ActionPool[a].Equals(toTrack))
                {
                    return;
                }
            }
        }

        ActionPool.Add(toTrack);
        actionTotal = ActionPool.Count;
        // Re-enables polling, since Update may have switched the component off while both pools
        // were empty.
        enabled = true;
    }

    public void DeleteActionTarget(ActionModule toTrack)
    {
        for (int a = 0; a < ActionPool.Count; a++)
        {
            if (ActionPool[a])
            {
                if (ActionPool[a].Equals(toTrack))
                {
                    //Remove the passive look from the object being deleted
                    npc.LookStopPassive(ActionPool[a].GetLookTarget());

                    ActionPool.RemoveAt(a);
                    break;
                }
            }
            
        }

        // Recounted even when toTrack was not found, so the count always matches the list.
        actionTotal = ActionPool.Count;

        if (actionTotal > 0)
        { }
        else
        {
            actionTotal = 0;
            // The target is cleared only when the pool empties; if another module remains,
            // ActionTarget keeps its value until the next ScanForAction replaces it.
            ActionTarget = null;
        }
    }

    public void ClearActionPool()
    {
        for (int a = 0; a < ActionPool.Count; a++)
        {
            // Runs each module's own exit handler with this detector's collider, as if the
            // detector had left its trigger, so undetection events fire before the pool is
            // cleared.
            ActionPool[a].OnTriggerExit2D(collido);
        }

        ActionPool.Clear();
    }

    public NewUIKeyAction UI_ActionTrack
    {
        get
        {
            if (_UI_ActionTrack == null)
            {
                // Claimed lazily on first access and bound to this npc; later accesses reuse the
                // same tracker.
                _UI_ActionTrack = KeyTrackGroup.S.GetFirstTrackCapsAvailable();
                _UI_ActionTrack.PikuTarget = npc;
            }

            return _UI_ActionTrack;
        }
    }
    #endregion

    #region DIALOGUE
    public void RegisterDialogueTarget(ActionModule toTrack)
    {
        for (int a = 0; a < DialoguePool.Count; a++)
        {
            if (DialoguePool[a].Equals(toTrack))
            {
                return;
            }
        }

        DialoguePool.Add(toTrack);
        dialogueTotal = DialoguePool.Count;
        enabled = true;
    }

    public void DeleteDialogueTarget(ActionModule toTrack)
    {
        for (int a = 0; a < DialoguePool.Count; a++)
        {
            if (DialoguePool[a])
            {
                if (DialoguePool[a].Equals(toTrack))
                {
                    //Removes it's intense look from the one deleted from it's pool
                    npc.LookStopIntense(DialoguePool[a].GetLookTarget());

                    DialoguePool.RemoveAt(a);
                    break;
                }
            }
        }

        //Removes it's intense look by Seeking it's target
        npc.LookStopIntense(toTrack.GetLookTarget());
        dialogueTotal = DialoguePool.Count;

        if (dialogueTotal > 0)
        { }
        else
        {
            DialogueTarget = null;
        }
    }

    public void ClearDialoguePool()
    {
        for (int a = 0; a < DialoguePool.Count; a++)
        {
            DialoguePool[a].OnTriggerExit2D(collido);
        }

        DialoguePool.Clear();
    }

    public NewUIKeyAction UI_DialogueTrack
    {
        get
        {
            if (_UI_DialogueTrack == null)
            {
                _UI_DialogueTrack = KeyTrackGroup.S.GetFirstTrackCapsAvailable();
                _UI_DialogueTrack.PikuTarget = npc;
            }

            return _UI_DialogueTrack;
        }
    }
    #endregion

    #region INPUT
    public void LaunchAction()
    {
        // Nothing is launched when no action target is held.
        if (!ActionTarget)
        {
            return;
        }

        // ActionModule.LaunchAction checks any required hat or object, toggles double-state
        // modules, and otherwise activates or hands off to the hat action.
        ActionTarget.LaunchAction(npc, 0);
    }

    public void LaunchDialogue()
    {
        if (!DialogueTarget)
        {
            return;
        }

        DialogueTarget.LaunchAction(npc, 0);
    }

    #endregion

    #endregion

    #region DETECTION

    #region DIALOGUE
    /// <summary>
    /// Returns true when a dialogue target is found; follows ScanForAction but uses the intense
    /// look instead of the passive one.
    /// </summary>
    public bool ScanForDialogue(Piku npc, bool ShowUIKey = true, bool ForceBubble = false)
    {
        if (CanDetectThings())
        {
            tempTarget = GetClosestDialogue(npc);

            if (tempTarget != null)
            {
                // Example: A is the target and B is now closest, so A gets OnUntargeted, B gets
                // OnTargeted, the npc looks at B and the UI key tracks B.
                if( ForceBubble || (DialogueTarget != tempTarget) )
                {
                    if(DialogueTarget != null)
                    {
                        DialogueTarget.OnUntargeted(npc, 0);
                    }

                    DialogueTarget = tempTarget;
                    tempTarget.OnTargeted(npc, 0);
                    npc.LookIntenselyAt(tempTarget.GetLookTarget());

                    if (ShowUIKey)
                    {
                        UI_DialogueTrack.Track(DialogueTarget, npc.PlayerID);
                    }

                }

                return true;
            }
        }

        // Reached when detection is blocked or no candidate passed; the intense look is kept while
        // DialogueManager is playing this same target.
        if (DialogueTarget != null)
        {
            DialogueTarget.OnUntargeted(npc, 0);

            if(DialogueManager.S.CurrentDialogueTarget != DialogueTarget)
            {
                npc.LookStopIntense(DialogueTarget.GetLookTarget());
            }
        }
        
        DialogueTarget = null;
        return false;
    }
    #endregion

    #region ACTION
    /// <summary>
    /// Returns true when an action target is found; the passive look is kept on an outgoing target
    /// while dialogue is playing.
    /// </summary>
    public bool ScanForAction(Piku npc, bool ShowUIKey = true, bool ForceBubble = false)
    {

        if (CanDetectThings())
        {
            tempTarget = GetClosestAction(npc);

            if (tempTarget != null)
            {
                if( ForceBubble || (ActionTarget != tempTarget) )
                {
                    if (ActionTarget != null)
                    {
                        ActionTarget.OnUntargeted(npc, 0);
                    }

                    ActionTarget = tempTarget;
                    tempTarget.OnTargeted(npc, 0);

                    npc.LookPassiveAt(tempTarget.GetLookTarget());

                    if (ShowUIKey)
                    {
                        UI_ActionTrack.Track(ActionTarget, npc.PlayerID);
                    }
                }

                return true;
            }
            else
            {
                if (ActionTarget != null)
                {
                    ActionTarget.OnUntargeted(npc, 0);

                    if(GameManager.dialogueIsPlaying) { }
                    else
                    {
                        npc.LookStopPassive(ActionTarget.GetLookTarget());
                    }
                }

                ActionTarget = null;
                return false;
            }
        }
        else
        {
            // Detection is blocked (see CanDetectThings), so any held target is untargeted and
            // dropped, as when no candidate exists.
            if (ActionTarget != null)
            {
                ActionTarget.OnUntargeted(npc, 0);

                if (GameManager.dialogueIsPlaying) { }
                else
                {
                    npc.LookStopPassive(ActionTarget.GetLookTarget());
                }
            }

            ActionTarget = null;
            return false;
        }
    }

    private bool CanItBeActivated()
    {
        if (!ActionTarget)
        {
            return false;
        }
        else
            return true;
    }


    #endregion

    #region UTILITY
    /// <summary>
    /// Runs cheap checks first; the distance comparison comes before the facing test and
    /// PathIsClear, so the linecast runs only for candidates at least as close as the current best.
    /// </summary>
    public ActionModule GetClosestAction(NPC npc)
    {
        if (actionTotal <= 0)
        {
            return null;
        }

        float closestDistanceSquared = Mathf.Infinity;
        ActionModule closestObject = null;

        Vector2 vectorToTarget;

        vectorToTarget = npc.bodyTransform.position;

        for (int i = 0; i < ActionPool.Count; i++)
        {
            if (!ActionPool[i])
            {
                continue;
            }

            if (!ActionPool[i].isActiveAndEnabled)
                continue;

            if (!ActionPool[i].isEnabled)
                continue;

            if (ActionPool[i].ActivatedBy == ActionWhoCanEnum.NPCOnly)
                continue;

            if(!LevelSpecific.S.AllowInteraction && !ActionPool[i].AlwaysAllowInteraction)
            { continue; }

            if (ActionPool[i].OnlyWhenWalking && npc.state_Movement != NPC.movementEnum.Walk)
            {
                continue;
            }

            if (!ActionPool[i].CanBeInteractedWith(npc, 0))
            { continue; }

            // A module with neither an activation handler nor a hat handler has nothing to run on
            // launch, so it is not offered.
            if (ActionPool[i].Event_Activation == null && ActionPool[i].OnHatAction == null)
            { continue; }            

            if (ActionPool[i].isCoolingDown())
            { continue; }

            // With OnlyShowBubbleIfPossessed, a module whose needed object or hat is missing is
            // hidden unless AllowActivationWithoutObject is set.
            if (ActionPool[i].NeedSomething && ActionPool[i].OnlyShowBubbleIfPossessed)
            {
                if (ActionPool[i].Need_OBJ)
                {
                    if(!ActionPool[i].AllowActivationWithoutObject && !InventoryManager.S.Object_CheckForTypePossession(ActionPool[i].NeededObject))
                    { continue; }
                }
                else
                {
                    if(!ActionPool[i].AllowActivationWithoutObject && !InventoryManager.S.CheckCurrentHat(ActionPool[i].HatNeeded))
                    { continue; }
                }
            }

            Vector2 diffPos = ((Vector2)ActionPool[i].GetOriginPoint() - vectorToTarget);
            float distanceSquared = Vector2.SqrMagnitude(diffPos);

            // Squared distances avoid a square root; an equal distance passes, so a later entry
            // wins a tie.
            if (distanceSquared > closestDistanceSquared)
                continue;

            if (ActionPool[i].override_maxDistance)
            {
                // Compares the real distance: maxDistance 3.5 and a squared distance of 16 give 4,
                // so the module is skipped.
                if (ActionPool[i].maxDistance < Mathf.Sqrt(distanceSquared))
                    continue;
            }


            // Keeps only targets on the side the npc faces, with slack equal to
            // lastAxisHorizontal; npc at x 0 with axis 1 keeps a target at 2 (sign of 3) and at
            // -0.5 (sign of 0.5) but drops one at -2 (sign of -1); with axis 0, Mathf.Sign(0) is
            // 1, so only targets at or right of the npc remain.
            if ( Mathf.Sign(ActionPool[i].GetOriginPoint().x - (vectorToTarget.x - npc.lastAxisHorizontal) ) != Mathf.Sign(npc.lastAxisHorizontal))
            { continue; }

            if (!PathIsClear(npc, ActionPool[i]))
            { continue; }            

            closestDistanceSquared = distanceSquared;
            closestObject = ActionPool[i];
        }
        return closestObject;
    }

    /// <summary>
    /// Like GetClosestAction, but also requires CanBeTargetCheck, reads cooldownTimer directly, and
    /// has no handler, possession or maxDistance filters.
    /// </summary>
    public ActionModule GetClosestDialogue(NPC npc)
    {
        if (dialogueTotal <= 0)
        {
            return null;
        }

        float closestDistanceSquared = Mathf.Infinity;
        ActionModule closestObject = null;

        Vector2 vectorToTarget;

        vectorToTarget = npc.bodyTransform.position;

        for (int i = 0; i < DialoguePool.Count; i++)
        {
            if (!DialoguePool[i])
            {
                continue;
            }

            if (!DialoguePool[i].isActiveAndEnabled)
                continue;

            if (!DialoguePool[i].isEnabled)
                continue;

            if (DialoguePool[i].ActivatedBy == ActionWhoCanEnum.NPCOnly)
                continue;

            if (!DialoguePool[i].CanBeTargetCheck(npc, 0))
            { continue; }

            if (!LevelSpecific.S.AllowInteraction && !DialoguePool[i].AlwaysAllowInteraction)
            { continue; }

            if (DialoguePool[i].OnlyWhenWalking && npc.state_Movement != NPC.movementEnum.Walk)
            {
                continue;
            }

            if (!DialoguePool[i].CanBeInteractedWith(npc, 0))
            { continue; }

            if (!DialoguePool[i].cooldownTimer.IsDone())
            { continue; }

            Vector2 diffPos = ((Vector2)DialoguePool[i].GetOriginPoint() - vectorToTarget);
            float distanceSquared = Vector2.SqrMagnitude(diffPos);

            if (distanceSquared > closestDistanceSquared)
                continue;


            if ( Mathf.Sign(DialoguePool[i].GetOriginPoint().x - (vectorToTarget.x - npc.lastAxisHorizontal) ) != Mathf.Sign(npc.lastAxisHorizontal))
            { continue; }

            if (!PathIsClear(npc, DialoguePool[i]))
            { continue; }
            
            

            closestDistanceSquared = distanceSquared;
            closestObject = DialoguePool[i];
        }

        return closestObject;
    }


    /// <summary>
    /// With CheckForSurroundings, casts between the nearest points of the npc body and the module
    /// collider on AvoidanceLayer; hits on either of those two colliders are ignored and any other
    /// hit blocks the path. Without it the result is always true.
    /// </summary>
    public bool PathIsClear(NPC npc, ActionModule actionModule)
    {
        if (CheckForSurroundings)
        {
            // Editor-only line of the same segment, visible in the Scene view.
            Debug.DrawLine(npc.bodyCollider.bounds.ClosestPoint(actionModule.GetOriginPoint()), actionModule.GetCollider().bounds.ClosestPoint(npc.bodyTransform.position), Color.black);

            int hitCount = Physics2D.LinecastNonAlloc(npc.bodyCollider.bounds.ClosestPoint(actionModule.GetOriginPoint()), actionModule.GetCollider().bounds.ClosestPoint(npc.bodyTransform.position), PathHit, AvoidanceLayer);

            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    if (PathHit[i].collider == npc.bodyCollider)
                    { continue; }

                    if (PathHit[i].collider == actionModule.GetCollider())
                    { continue; }

                    return false;
                }
            }

            return true;
        }
        else
        {
            int hitCount = Physics2D.LinecastNonAlloc(npc.bodyCollider.bounds.ClosestPoint(actionModule.GetOriginPoint()), actionModule.GetCollider().bounds.ClosestPoint(npc.bodyTransform.position), PathHit, AvoidanceLayer);

            return true;
        }
    }


    /// <summary>
    /// Resets the ActionDetector
    /// </summary>
    public void Reset()
    {
        // Unity also calls a method named Reset in the editor when the component is added or reset
        // from the inspector.
        for (int i = 0; i < ActionPool.Count; i++)
        {
            if (ActionPool[i] == null)
            {
                continue;
            }

            ActionPool[i].OnTriggerExit2D(collido);
        }

        for (int i = 0; i < DialoguePool.Count; i++)
        {
            if (DialoguePool[i] == null)
            {
                continue;
            }

            DialoguePool[i].OnTriggerExit2D(collido);
        }

        ActionPool.Clear();
        DialoguePool.Clear();
    }

    /// <summary>
    /// Checks if the ActionDetector is allowed to look for an ActionModule/Interactive Element.
    /// </summary>
    /// <returns>True if the ActionDetector can look for stuff.</returns>
    public bool CanDetectThings()
    {
        // Detection is allowed only under player input, outside custom movement, while not rolling
        // and while not in a vehicle.
        if (npc.behaviourState != NPC.behaviourEnum.PlayerInput)
            return false;

        if (npc.state_Movement == NPC.movementEnum.Custom)
            return false;

        if (npc.isRolling)
            return false;

        if (npc.CurrentVehicle)
            return false;

        return true;
    }
    #endregion
    #endregion
}
