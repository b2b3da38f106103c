using System;
using UnityEngine;
using UnityEngine.Events;


public class ActionModule : MonoBehaviour, IUITrackable
{
    Transform _transform;
    [ReadOnly] public bool isOn = false;

    public Transform LookAtTarget = null;

    public bool isEnabled = true;
    [HideInInspector] public Timer cooldownTimer = new Timer();

    


    #region REFERENCES
    [Space]
    [Header("References")]
    [AutoFind(typeof(CircleCollider2D))] public CircleCollider2D TriggerCollider;
    [AutoFind(typeof(Transform), true)]
    [Sirenix.OdinInspector.LabelText("Custom Origin Point (for distance)")]
    public Transform CustomOriginPoint = null;

    [Space]
    [Header("UI Tracking (by priority order)")]
    [AutoFind(typeof(Transform), true)]
    public Transform CustomTrackingPoint = null;
    public Collider2D TrackingCollider = null;
    [Space]
    public TrackPosition trackPosition;

    #endregion

    #region SETTINGS
    [Space]
    [Header("Settings")]
    public bool HasDoubleState = false;
    public bool DisableAfterFirstUse = false;

    [Sirenix.OdinInspector.Title("Action Type")]
    [Sirenix.OdinInspector.LabelText("Action Type (for UI)")]
    public ActionTypeEnum ActionType;

    [ExposeInEditorAttribute(RuntimeOnly = false)]
    [Sirenix.OdinInspector.ShowIf("ActionType", ActionTypeEnum.BUY)]
    public BuyableObject buyableObject;

    [Sirenix.OdinInspector.ShowIf("Need_OBJ")]
    public Inventory_Object NeededObject = null;

    [Sirenix.OdinInspector.ShowIf("Need_HAT")]
    public HatSO HatNeeded = null;

    [Sirenix.OdinInspector.ShowIf("Need_HAT")]
    public bool WaitForHatAction = false;

    [Sirenix.OdinInspector.ShowIf("NeedSomething")]
    public bool OnlyShowBubbleIfPossessed = false;
    


    public bool AlwaysAllowInteraction = false;

    #endregion
    #region ACTION MODULE
    [Space]
    public bool override_maxDistance = false;

    [Space]
    public ActionWhoCanEnum ActivatedBy;


    [Space]
    [Header("Cooldown")]
    public bool ShouldCooldown = false;
    [Sirenix.OdinInspector.ShowIf("ShouldCooldown")]
    public float CooldownTime;
    #endregion
    #region ACTION

    #endregion
    #region EVENTS

    /// <summary>
    /// Called when activated. IF REACTIVATING SOMETHING, TIS NO GOOF, USE THIS ONE!
    /// </summary>
    public Action<NPC, int> Event_Activation;
    /// <summary>
    /// Called when deactivated. Use this wisely, but focus more on the activation part. 
    /// </summary>
    public Action<NPC, int> DeactivationEvent;

    /// <summary>
    /// Called when the game tells an npc or piku is inside an action zone
    /// </summary>
    public Action<NPC, int> Event_OnTargeted;

    /// <summary>
    /// Called when the game tells an npc or piku is NOT inside an action zone anymore
    /// </summary>
    public Action<NPC, int> Event_OnUntargeted;


    /// <summary>
    /// Called when an npc actually crosses into the action zone
    /// </summary>
    public Action<NPC, int> Event_OnDetection;

    /// <summary>
    /// Called when the game tells an action zone is no longer being "Actually Crossed", whether the npc left or teleports away.
    /// </summary>
    public Action<NPC, int> Event_OnUndetection;
    #endregion

    public bool OnlyWhenWalking = true;

    [Sirenix.OdinInspector.ShowIf("Need_OBJ")]
    public int ObjectCount = 1;

    [Space]
    [Sirenix.OdinInspector.ShowIf("NeedSomething")]
    public bool AllowActivationWithoutObject = true;

    [Sirenix.OdinInspector.ShowIf("NeedSomething")]
    public bool ShowGreyedOutObject = true;

    /// <summary>
    /// Called when the action is activated and we need a hat to complete the action
    /// </summary>
    public Action<NPC, int> OnHatAction;

    public delegate bool ActionModuleBoolDelegate(NPC npc, int param);

    /// <summary>
    /// Verifies if an NPC can be targeted under certain circumstances
    /// </summary>
    public ActionModuleBoolDelegate CanBeTargetCheck;

    #region PROPERTIES

    [Sirenix.OdinInspector.ShowIf("override_maxDistance")]
    public float maxDistance = 3.5f;

    public Transform SelfTransform
    {
        get    {        if (_transform == null)        { _transform = transform; }        return _transform;    }
    }

    public bool Need_OBJ
    {
        get
        {
            if (ActionType == ActionTypeEnum.DEFAULT_WITHOBJECT)
            { return true; }
            else if (ActionType == ActionTypeEnum.DIALOGUE_WITHOBJECT)
            { return true; }
            else
            { return false; }
        }
    }
    public bool Need_HAT
    {
        get
        {
            if (ActionType == ActionTypeEnum.DEFAULT_WITHHAT)
            { return true; }
            else
            { return false; }
        }
    }


    public bool NeedSomething
    {
        get
        {
            if (ActionType == ActionTypeEnum.DEFAULT_WITHHAT)
            { return true; }
            else if (ActionType == ActionTypeEnum.DEFAULT_WITHOBJECT)
            { return true; }
            else if (ActionType == ActionTypeEnum.DIALOGUE_WITHOBJECT)
            { return true; }
            else
            { return false; }
        }
    }
    #endregion

    #region METHODS
    #region UTILITY

    #region GETTERS


    [ExposeInEditorAttribute(RuntimeOnly = false)]
    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Medium)]
    [Sirenix.OdinInspector.HorizontalGroup("Tracking")]
    public void MakeUITrackPoint()
    {
        if (CustomTrackingPoint == null)
        {
            GameObject g = new GameObject();
            CustomTrackingPoint = g.transform;
            CustomTrackingPoint.parent = SelfTransform;
            CustomTrackingPoint.localPosition = Vector3.zero;
        }
        else
        {
            Debug.Log("A TrackPosition transform already exists!", this);
        }

        CustomTrackingPoint.name = name + "_TrackPoint";
    }

    [ExposeInEditorAttribute(RuntimeOnly = false)]
    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Medium)]
    [Sirenix.OdinInspector.HorizontalGroup("Origin")]
    public void MakeCustomOrigin()
    {
        if (CustomOriginPoint == null)
        {
            GameObject g = new GameObject();
            CustomOriginPoint = g.transform;
            CustomOriginPoint.parent = SelfTransform;
            CustomOriginPoint.localPosition = Vector3.zero;
        }
        else
        {
            Debug.Log("A Custom Origin Point transform already exists!", this);
        }

        CustomOriginPoint.name = name + "_OriginPoint";
    }


    [ExposeInEditorAttribute(RuntimeOnly = false)]
    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Medium)]
    public void MakeTrigger()
    {
        var trigger = gameObject.transform.GetComponent<CircleCollider2D>();

        if (trigger == null)
        {
            trigger = gameObject.transform.GetOrAddComponent<CircleCollider2D>();
        }
        else
        {
            Debug.Log("A CircleCollider2D already exists!", this);
        }

        trigger.isTrigger = true;
        SelfTransform.gameObject.layer = LayerMask.NameToLayer("Action");
        TriggerCollider = trigger;
    }

    /// <summary>
    /// Returns the collider you chose for tracking or the trigger collider by default
    /// </summary>
    /// <returns></returns>
    public Collider2D GetCollider()
    {
        if (TrackingCollider != null)
        {
            return TrackingCollider;
        }
        else
            return TriggerCollider;

    }
    /// <summary>
    /// Where the UI Key shows at, for custom tracking purposes
    /// </summary>
    /// <returns></returns>
    public Vector3 GetTrackPoint()
    {
        if (CustomTrackingPoint != null)
        {
            return CustomTrackingPoint.position;
        }
        else if (TrackingCollider != null)
        {
            return TrackingCollider.bounds.center + TrackingCollider.bounds.extents.y * Vector3.up;
        }
        else
            return SelfTransform.position;
    }


    /// <summary>
    /// Point where the distance is measured at
    /// </summary>
    /// <returns></returns>
    public Vector3 GetOriginPoint()
    {
        if (CustomOriginPoint != null)
        {
            return CustomOriginPoint.position;
        }
        else if (TrackingCollider != null)
        {
            return TrackingCollider.bounds.center;
        }
        else
            return TriggerCollider.bounds.center;
    }

    /// <summary>
    /// Returns the type of action The ActionModule is
    /// </summary>
    /// <returns></returns>
    public ActionTypeEnum GetActionType()
    {
        return ActionType;
    }
    #endregion

    #region EVENTS

    public void OnDisable()
    {
        //Try to find necessary things for deletion
        if (!LevelSpecific.S)
        {
            return;
        }

        LevelSpecific.S.Piku.LookStopIntense(GetLookTarget());
        LevelSpecific.S.Piku.LookStopPassive(GetLookTarget());

        //If this is a dialogue action, Delete it from piku's Dialogue Line
        if (ActionType == ActionTypeEnum.DIALOGUE)
        {
            LevelSpecific.S.Piku.actionDetector.DeleteDialogueTarget(this);
        }
        else
        {
            LevelSpecific.S.Piku.actionDetector.DeleteActionTarget(this);
        }


        //If Is cutscene; nothing needed, since the cutscene will read the play
        if (LevelSpecific.S.SceneType == SceneType.CUTSCENE)
        { }
        else
        {
            LevelSpecific.S.Niku.LookStopIntense(GetLookTarget());
            LevelSpecific.S.Niku.LookStopPassive(GetLookTarget());

            //If this is a dialogue action, Delete it from niku's Dialogue Line
            if (ActionType == ActionTypeEnum.DIALOGUE)
            {
                LevelSpecific.S.Niku.actionDetector.DeleteDialogueTarget(this);
            }
            else
            {
                LevelSpecific.S.Niku.actionDetector.DeleteActionTarget(this);
            }
        }
    }

    #endregion
    #endregion

    #region ACTIVATION

    #region INPUT
    /// <summary>
    /// Launches the Action Module's Event
    /// </summary>
    /// <param name="npc">Who runs inputs</param>
    public void LaunchAction(NPC npc, int param)
    {
        if (NeedSomething && !AllowActivationWithoutObject)
        {
            if (Need_HAT && !InventoryManager.S.CheckCurrentHat(HatNeeded))
            { return; }

            if (Need_OBJ && !InventoryManager.S.Object_CheckForTypePossession(NeededObject, ObjectCount))
            { return; }
        }

        if (HasDoubleState)
        {
            if (isOn)
            {
                Deactivate(npc, param);
            }
            else
            {
                Activate(npc, param);
            }
        }
        else
        {
            if (Need_HAT && WaitForHatAction && OnHatAction != null)
            {
                OnHatAction(npc, param);
            }
            else
            {
                Activate(npc, param);
            }
        }
    }
    #endregion

    #region MAIN

    /// <summary>
    /// Automatically Detects whenever an NPC is nearby and runs the validation.
    /// </summary>
    /// <param name="collision"></param>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        ActionDetector actionDetector;

        if (!LevelSpecific.S.IsActionDetector(collision, out actionDetector))
        {
            return;
        }

        if (ActionType == ActionTypeEnum.DIALOGUE)
        {
            actionDetector.RegisterDialogueTarget(this);
        }
        else
            actionDetector.RegisterActionTarget(this);

        OnDetection(actionDetector.npc, 0);
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        ActionDetector actionDetector;

        if (!LevelSpecific.S.IsActionDetector(collision, out actionDetector))
        {
            return;
        }

        if (ActionType == ActionTypeEnum.DIALOGUE)
        {
            actionDetector.DeleteDialogueTarget(this);
        }
        else
            actionDetector.DeleteActionTarget(this);

        OnUndetection(actionDetector.npc, 0);
    }

    /// <summary>
    /// Calls the On Detection Method
    /// </summary>
    /// <param name="npc"></param>
    public void OnDetection(NPC npc, int param)
    {
        if (Event_OnDetection == null)
        { return; }

        Event_OnDetection(npc, param);
    }

    /// <summary>
    /// Calls the On Undetection Method
    /// </summary>
    /// <param name="npc"></param>
    public void OnUndetection(NPC npc, int param)
    {
        if (Event_OnUndetection == null)
        { return; }

        Event_OnUndetection(npc, param);
    }

    /// <summary>
    /// Calls the On Targeted Method
    /// </summary>
    /// <param name="npc"></param>
    public void OnTargeted(NPC npc, int param)
    {
        if (Event_OnTargeted == null)
        { return; }

        if (GameManager.dialogueIsPlaying)
        { return; }

        Event_OnTargeted(npc, param);
    }

    /// <summary>
    /// Calls the On Untargeted Method
    /// </summary>
    /// <param name="npc"></param>
    public void OnUntargeted(NPC npc, int param)
    {
        if (Event_OnUntargeted == null)
        { return; }

        if (GameManager.dialogueIsPlaying)
        { return; }

        Event_OnUntargeted(npc, param);
    }

    /// <summary>
    /// Calls the Activation Method
    /// </summary>
    /// <param name="npc"></param>
    public void Activate(NPC npc, int param)
    {
        isOn = true;

        if (Event_Activation != null)
        {
            Event_Activation(npc, param);
        }

        if (ShouldCooldown)
        {
            StartCooldown();
        }

        if (DisableAfterFirstUse)
        {
            Disable();
        }
    }

    /// <summary>
    /// Calls the Deactivation Method
    /// </summary>
    /// <param name="npc"></param>
    public void Deactivate(NPC npc, int param)
    {
        isOn = false;

        if (DeactivationEvent != null)
        {
            DeactivationEvent(npc, param);
        }

        if (ShouldCooldown)
        {
            StartCooldown();
        }
    }
    #endregion
    #endregion
    #region COOLDOWN
    /// <summary>
    /// Readies the Action timer
    /// </summary>
    public void Start()
    {
        cooldownTimer.duration = CooldownTime;
        cooldownTimer.startTime = -100;
        cooldownTimer.Start(false);
    }

    /// <summary>
    /// Restarts the Action Timer with it's previously set duration
    /// </summary>
    public void StartCooldown()
    {
        cooldownTimer.duration = CooldownTime;
        cooldownTimer.Start(usePreDone: true);
    }

    /// <summary>
    /// Initializes the Action Timer with a custom duration.
    /// </summary>
    /// <param name="time">Time for the Timer</param>
    public void StartCooldown(float time)
    {
        cooldownTimer.duration = time;
        cooldownTimer.Start(true);
    }

    /// <summary>
    /// Returns True if the ActionModule is in cooldown.
    /// </summary>
    /// <returns>True if the ActionModule is in cooldown.</returns>
    public bool isCoolingDown()
    {
        return !cooldownTimer.IsDone();
    }


    #endregion

    #region GENERAL
    public void Disable()
    {
        isEnabled = false;
        enabled = false;
        TriggerCollider.enabled = false;
    }

    public void Enable()
    {
        isEnabled = true;
        enabled = true;
        TriggerCollider.enabled = true;
    }


    /// <summary>
    /// Double Checks whether or not the Action should be activated or not. True for allowing execution of Actions.
    /// </summary>
    /// <param name="npc"></param>
    /// <returns></returns>
    public bool CanBeInteractedWith(NPC npc, int param)
    {
        if (CanBeTargetCheck == null)
        {
            return true;
        }

        return CanBeTargetCheck(npc, param);
    }

    /// <summary>
    /// Returns the specific look target you assinged to it, automatically assigns the trigger itself if none
    /// </summary>
    /// <returns></returns>
    public Transform GetLookTarget()
    {
        if (LookAtTarget != null)
        {
            return LookAtTarget;
        }

        return GetCollider().transform;
    }

    /// <summary>
    /// returns Tracking position for the UI
    /// </summary>
    /// <returns></returns>
    public TrackPosition GetTrackPosition()
    {
        return trackPosition;
    }
    #endregion
    #endregion
}
