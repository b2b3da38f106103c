using System.Collections;
using System.Collections.Generic;
using Pikuniku.TextToSpeech;
using UnityEngine;
using Sirenix;
using Sirenix.OdinInspector;
using System;
using UnityEngine.Rendering;

[SelectionBase]
public class NPC : MonoBehaviour

{
    [FoldoutGroup("Body references")][AutoFind(typeof(Rigidbody2D), true)] public Rigidbody2D bodyRb; // Reference to the logic Rigidbody2D

    [FoldoutGroup("Body references")][AutoFind(typeof(Collider2D), true)] public Collider2D bodyCollider; // Reference to the logical Collider2D

    [FoldoutGroup("Body references")][AutoFind(typeof(Transform), true)] public Transform bodyTransform;

    [FoldoutGroup("Body references")][AutoFind(typeof(Transform), true)] public Transform meshTransform;

    [FoldoutGroup("Body references")][AutoFind(typeof(MeshFilter), true)] public MeshFilter bodyMesh;

    [ApplyValue("Retrieve", "RetrieveRealMesh")]
    [FoldoutGroup("Body references")]
    public Mesh bodyActualMesh;

    [FoldoutGroup("Body references")][AutoFind(typeof(Renderer), true)] public Renderer bodyRenderer;

    [ApplyValue("Retrieve", "RetrieveMat")]
    [FoldoutGroup("Body references")]
    public Material[] bodyMaterials;

    public bool IsPiku() {
    return bodyCollider.IsPiku();
    }

    // References 
    [FoldoutGroup("Modules")][AutoFind(typeof(ActionModule), true)] public ActionModule actionModule;

    [FoldoutGroup("Modules")][AutoFind(typeof(ExpressionModule), true)] public ExpressionModule expressionModule;

    [FoldoutGroup("Modules")][AutoFind(typeof(AutoJuicer), true)] public AutoJuicer autoJuicer;

    [FoldoutGroup("Modules")][AutoFind(typeof(HatSystem), true)] public HatSystem hatSystem;

    [FoldoutGroup("Modules")][AutoFind(typeof(dialogueModule), true)] public dialogueModule dialogueModule;

    [FoldoutGroup("Modules")][AutoFind(typeof(KickModule))] public KickModule kickModule;

    [FoldoutGroup("Modules")][AutoFind(typeof(ActionDetector), true)] public ActionDetector actionDetector;

    [FoldoutGroup("Modules")][AutoFind(typeof(CustomBounds), true)] public CustomBounds customBounds;
    [HideInInspector] public bool hasCustomBounds = false;

    [FoldoutGroup("Modules")][AutoFind(typeof(KickDetector), true)] public KickDetector kickDetector;

    #region State values
    [NonSerialized, HideInInspector]
    public bool isStandingUp = false;
    [NonSerialized, HideInInspector]
    public bool isTalking = false;
    [NonSerialized, HideInInspector]
    public int kickCount = 0;
    [NonSerialized, HideInInspector]
    public int hitCount = 0;
    [NonSerialized, HideInInspector]
    public int angerCount = 0;
    [NonSerialized, HideInInspector]
    public bool isDabbing = false;
    [NonSerialized, HideInInspector]
    public bool isAngry = false;
    [NonSerialized, HideInInspector]
    public bool isWalking = false;
    [NonSerialized, HideInInspector]
    public bool isKicking = false;
    [NonSerialized, HideInInspector]
    public bool isSleeping = false;
    [NonSerialized, HideInInspector]
    public bool hasAlreadyTalked = false;

    #endregion

    #region Events
    public Action<House> Event_EnterHouse;
    public Action<House> Event_ExitHouse;

    // Movement/behavior updates
    public Action MovementUpdate;
    public Action BehaviorUpdate;
    public Action LastBehaviorAction;
    public Action LastMovementAction;

    #endregion

    /// <summary>
    /// Do not edit this.
    /// </summary>
    private Bounds _bodyBounds;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Movement")]
    [HorizontalGroup("Behavior & Movement/Movement/Orientation")]
    [LabelText("Force on start")]
    public bool forceOrientationOnStart = false;
    protected float randomValue;

    // Movement & Behavior
    #region Movement behaviors

    /// <summary>
    /// The position of the NPC at the very initial state
    /// </summary>
    [NonSerialized, HideInInspector] public Vector2 originPos;

    /// <summary>
    /// The position of the NPC from the previous behavior state
    /// </summary>
    [NonSerialized, HideInInspector] public Vector2 originTemp;
    public direction forceOrientation;
    [NonSerialized, HideInInspector] public float axisHorizontal, axisVertical;
    [NonSerialized, HideInInspector] public bool buttonAction,buttonJump,buttonDialogue,buttonRoll;
    protected bool temp_surprisedJump;
    public Rigidbody2D toFollow;
    [HideInInspector] public bool goingThroughDoor;

    #region Gameplay behaviors 

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public bool canSleep = true;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public bool isDancing = false;

    [FoldoutGroup("Behavior & Movement")]
    [Title("Behavior", null, TitleAlignments.Left, true, true)]
    public behaviourEnum behaviourState;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public NPC AITarget;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public Vector2 targetPos;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    [ReadOnly] public bool onTarget;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public WorldBounds wanderRect;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    [ReadOnly]
    public Transform vagueLookTarget;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    [ReadOnly]
    public Transform intenseLookTarget;

    [Space]
    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public House CurrentHouse;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public Vehicle CurrentVehicle;

    [FoldoutGroup("Behavior & Movement")]
    [Title("Movement", null, TitleAlignments.Left, true, true)]
    [HideInPlayMode]
    public movementEnum movementOnStart = movementEnum.Fall;
    /// <summary>
    /// Do not edit
    /// </summary>
    protected movementEnum currentMovementState = movementEnum.Fall;

    public static class playMode { public const PlayMode s_1b = PlayMode.SOLO; }

    public enum behaviourEnum
    {
        None,
        Custom,
        Follow,
        StickToPos,
        Wander,
        Pursuit,
        Random,
        Sleep,
        WalkTo,
        PlayerInput,
        Vehicle
    }

    public enum movementEnum
    {
        None,
        Walk,
        Jump,
        Fall,
        Swim,
        Sleep,
        Custom
    }


    #endregion
    #region Walking & Moving
    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Movement")]
    [Space]
    public float maxSpeed = 6.5f;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Movement")]
    public float jumpPower = 5.5f;

    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Movement")]
    [HorizontalGroup("Behavior & Movement/Movement/Orientation")]
    public direction startOrientation = direction.right;

    private float frame = -1;
    [NonSerialized, HideInInspector]
    public int BPM = 144;
    #endregion

    #region Values
    [NonSerialized, HideInInspector]
    public int velocityDirection = 1;
    [NonSerialized, HideInInspector]
    public int lastAxisHorizontal = 1;
    protected float temp_jumpHeight = 5;
    [FoldoutGroup("Behavior & Movement")]
    [VerticalGroup("Behavior & Movement/Behavior")]
    public bool canKick = false;
    [HideInInspector]
    public int fallSign = 1;
    #endregion
    #endregion
    #region TextToSpeech

    [FoldoutGroup("Audio & SFX")]
    public SpeechData SpeechData;

    [FoldoutGroup("Audio & SFX"), PropertyRange(0, 2f)]
    public float VoicePitch = 1;

    #endregion



    public void SetStatePack(NPC.StatePack SP, bool debug = false)
    {
        originTemp = SP.origin;

        // Looking & Passive
        if (SP.intenseLook == null) {
            LookStopIntense();
        } else {
            LookIntenselyAt(SP.intenseLook);
        }

        if (!SP.passiveLook)
        {
            LookStopPassive();
        } else {
            LookPassiveAt(SP.passiveLook);
        }

        forceOrientation = SP.LastForceDirection;

        Act(SP.expression, 0, false);

        if (SP.LastBehaviorAction != null)
        {
            SP.LastBehaviorAction.Invoke();
        }
        if (debug) {Debug.Log($"{Time.fixedTime} - We <i>applied</i> a state pack to <b>{name}</b>\nLook Intense: <i>{SP.intenseLook}</i>\nLook Passive: <i>{SP.passiveLook}</i>\nExpression: <i>{SP.expression}</i>\n", this);}

    }
    public StatePack GetStatePack(bool debug = false) {
        return new StatePack(this, debug);
    }   

    public void GetStatePack(ref StatePack StatePack, bool debug = false)
    {
        if (StatePack == null) {StatePack = new NPC.StatePack();}
        StatePack.isDancing = isDancing;
        StatePack.BPM = BPM;
        StatePack.origin = originTemp;

        StatePack.expression = CurrentExpression;

        StatePack.intenseLook = GetIntenseLookTarget();
        StatePack.passiveLook = GetPassiveLookTarget();

        StatePack.LastBehaviorAction = LastBehaviorAction;
        StatePack.LastForceDirection = forceOrientation;
        StatePack.AI_TargetPosition = targetPos;
        if (debug) {Debug.Log($"{Time.fixedTime} - We <i>created</i> a state pack for <b>{name}</b>\nLook Intense: <i>{StatePack.intenseLook}</i>\nLook Passive: <i>{StatePack.passiveLook}</i>\nExpression: <i>{StatePack.expression}</i>\n", this);}
    }

    public virtual Transform GetIntenseLookTarget()
    {

        return expressionModule? 
            expressionModule.LookIntense_TargetTransform:
            Face? 
               Face.LookIntense_TargetTransform:
               null;
    }
    public virtual Transform GetPassiveLookTarget()
    {
        return expressionModule? 
            expressionModule.LookPassive_TargetTransform:
            Face? 
                Face.LookPassive_TargetTransform:
                null;
    }

    public virtual void LookIntenselyAt(Transform obj)
    {
        if (!expressionModule) {return;}
        expressionModule.LookIntenselyAt(obj);
    }

    public virtual void LookIntenselyAt(NPC npc)
    {
        if (!expressionModule) {return;}
        expressionModule.LookIntenselyAt(npc);
    }


    public virtual void LookPassiveAt(Transform obj)
    {
        if (!expressionModule) {return;}
        expressionModule.LookVaguelyAt(obj);
    }

    public virtual void LookVaguelyAt(NPC npc)
    {
        if (!expressionModule) {return;}
        expressionModule.LookVaguelyAt(npc);
    }

    public virtual void LookStopIntense(Transform obj)
    {
        if (!expressionModule) {return;}
        expressionModule.LookStopIntense(obj);
    }
    public virtual void LookStopIntense(NPC npc)
    {
        if (!expressionModule) {return;}
        expressionModule.LookStopIntense(npc);
    }
    public virtual void LookStopPassive(Transform obj)
    {
        if (!expressionModule) {return;}
        expressionModule.LookStopVague(obj);
    }

    public virtual void LookStopPassive(NPC npc)
    {
        if (!expressionModule) {return;}
        expressionModule.LookStopVague(npc);
    }
    
    public virtual void LookStopPassive()
    {
        if (!expressionModule) {return;}
        expressionModule.LookStopVague();
    }
    public virtual void LookStopIntense()
    {
        if (!expressionModule) {return;}
        expressionModule.LookStopIntense();
    }
    public virtual void LookStopAll()
    {
        if (!expressionModule) {return;}
        expressionModule.StopLookingEntirely();
    }



    public bool Allow_LookAt {
        set {
            if (expressionModule && expressionModule.face) {expressionModule.face.Allow_LookAt = value;}
            if (Face) {Face.Allow_LookAt = value;}
        }

        get {return expressionModule && expressionModule.face? 

                expressionModule.face.Allow_LookAt :
                
                Face? 
                    Face.Allow_LookAt : false;
        }
    }


    public virtual void ResetInputs()
    {
        axisHorizontal = 0;
        axisVertical = 0;
        buttonJump = false;
        buttonAction = false;
        buttonDialogue = false;
        buttonRoll = false;
    }

    public void SetDialogues(string segmentID, dialogueType dialType)
    {
        if (!dialogueModule) { return; }
        dialogueModule.SetDialogues(segmentID, dialType);
        hasAlreadyTalked = false;

    }
    public void SetDialogues(params dialogueSegment[] dialogList)
    {
        if (!dialogueModule) { return; }
        dialogueModule.SetDialogues(dialogList);
        hasAlreadyTalked = false;
    }

    public bool canTalk {
        get {
            if (dialogueModule != null) {
                return dialogueModule.isEnabled;
            }
            else {
                Debug.Log($"Can't retrieve canTalk for {gameObject.name} because there is no Dialogue Module!");
                return false;
            }
        }
        set {
            if (dialogueModule != null) {
                dialogueModule.isEnabled = value;
            } else {
                Debug.Log($"Can't set dialogues for {gameObject.name} because there is no Dialogue Module!");
            }
        }
    }

    public movementEnum state_Movement {
        get {
            return currentMovementState;
        }
    }


    void RetrieveMat() {
        bodyMaterials = bodyRenderer.sharedMaterials;
    }
    public Bounds bodyBounds {

        get{
            if (Time.fixedTime != frame)
            {
                frame = Time.fixedTime;
                _bodyBounds = bodyCollider.bounds;
            }
            
            return _bodyBounds;
        } 
            
            
    }
     public Vector2 TopPoint {
        get {
            return new Vector2(bodyBounds.center.x, bodyBounds.max.y);
        }
    }

    public void EnterHouse(House house) {
        if (Event_EnterHouse != null) {
            Event_EnterHouse(house);
        }
    }
    public void ExitHouse(House house) {
        if (Event_ExitHouse != null) {
            Event_ExitHouse(house);
        }
    }

    public void RetrieveRealMesh()
    {
        bodyActualMesh = bodyMesh.sharedMesh;
    }

    public NewFace Face { get {
        return expressionModule? expressionModule.face : null;
    }}

    public expressionEnum CurrentExpression { get {
        return expressionModule? expressionModule.CurrentExpression : expressionEnum.none;
    }}
    public void CustomBehavior(Action action = null) {
        behaviourState = behaviourEnum.Custom;
        BehaviorUpdate = action;
    }

    public void SetBehaviorOnStart() {
        switch (behaviourState) {
            case behaviourEnum.Follow:
                BehaviorStart_Follow(AITarget);
                break;
            case behaviourEnum.Wander:
                BehaviorStart_Wander();
                break;
            case behaviourEnum.PlayerInput:
                PlayerInput();
                break;
            case behaviourEnum.None:
            case behaviourEnum.Custom:
                break;
            default:
                BehaviorStart_StickTo(forceOrientationOnStart ? startOrientation : direction.none);
                break;
        }

        switch (currentMovementState) {
            case movementEnum.Walk:
                MoveStart_Walk(movementEnum.None);
                break;
            case movementEnum.Jump:
                MoveStart_Jump(movementEnum.None);
                break;
            case movementEnum.Sleep:
            case movementEnum.Custom:
                break;
            default:
                MoveStart_Fall(movementEnum.None);
                break;
        }
    }



    // General State control events

    /// <summary>
    /// Behavior and movement events
    /// </summary>

    public virtual void Start()
    {
        hasCustomBounds = customBounds;

        if (meshTransform == null) {
            meshTransform = bodyMesh.transform;
        }

        randomValue = UnityEngine.Random.value;
        if (bodyRb) {originPos = originTemp = targetPos = bodyRb.position;}
        else if (bodyTransform) {originPos = originTemp = targetPos = bodyTransform.position;}
        lastAxisHorizontal = (int)startOrientation;

        if (bodyRb) {
            bodyRb.Sleep();
        }

        if (kickModule) {
            kickModule.Event_Kicked += OnKicked;
        }
        if (dialogueModule) {
            dialogueModule.Event_SpeechStart += OnSpeechStart;
            dialogueModule.Event_SpeechEnd += OnSpeechEnd;
        }

        SetBehaviorOnStart();
    }

    public virtual void OnSpeechStart()
    {
        if (expressionModule) {expressionModule.StartTalking();}
    }

        public virtual void OnSpeechEnd()
    {
        if (expressionModule) {expressionModule.StopTalking();}
    }

    public virtual void MoveStart_Walk(movementEnum prevState)
    {}

    public virtual void MoveStart_Jump(movementEnum prevState)
    {}

        public virtual void MoveStart_Fall(movementEnum prevState)
    {}

    public virtual void MoveStart_Swim(movementEnum prevState)
    {}

    public virtual void MoveStart_Custom(movementEnum prevtate) {
        currentMovementState = movementEnum.Custom;
        MovementUpdate = null;
    }

    public virtual void CustomMove(Action updateAction = null) {
        currentMovementState = movementEnum.Custom;
        MovementUpdate = updateAction;
    }


    public virtual void Jump(float jumpHeight, bool surprisedJump = false, movementEnum forcedPrevState = movementEnum.None)
    {
        temp_jumpHeight = jumpHeight;
        temp_surprisedJump = surprisedJump;
        MoveStart_Jump(forcedPrevState == movementEnum.None? currentMovementState : forcedPrevState);
    }

    public void Jump(bool surprisedJump = false, float speedFactor = 1f) {
        Jump(jumpPower * speedFactor, surprisedJump);
    }

    public virtual void ApplyJumpVelocity(float jumpHeight) {
        bodyRb.velocity = new Vector2(bodyRb.velocity.x,
        Mathf.Sqrt(-2 * Physics2D.gravity.y * jumpHeight));
    }


    public virtual void Kick(KickModule kickM) {}

    public virtual void Sleep_GoToSleep() {
        isSleeping = true;
    }

    public virtual void Sleep_WakeUp() {
        isSleeping = false;
    }

    public void Teleport(Transform position, bool forceGround = true, bool setTargetPos = false, bool flipRenderer_X = false, bool resetPath = false) {
        Teleport(position.position, forceGround, setTargetPos || resetPath);
        if (flipRenderer_X) { lastAxisHorizontal = -lastAxisHorizontal; }
    } 

    public void Teleport(Vector3 position, bool forceGround = true, bool setTargetPos = false, bool dontTeleportBack = false) {
        Teleport((Vector2)position, forceGround, setTargetPos || dontTeleportBack);
    }

    public virtual void Teleport(Vector2 position, bool forceGround = true, bool setTargetPos = false) {}

    public virtual void WalkTo(Vector2 position, direction forceDirection = direction.none) {}
    
    public virtual void WalkTo(Transform position, direction forceDirection = direction.none) {
        WalkTo(position.position, forceDirection);
    }

    public virtual void Ragdoll() {}

    public virtual float GetNPCHeight() {
        return bodyBounds.size.y;
    }


    public virtual void PlayerInput() {
        // Nothing goes here
    }
    /// <summary>
    /// Sticks to a position, and looks at a specified Transform
    /// </summary>
    /// <param name="lookingAt"></param>

    public void BehaviorStart_StickToWithOrientation(Transform lookingAt = null) {
        if (!lookingAt) {
            BehaviorStart_StickTo();
        } else {
            BehaviorStart_StickTo((direction)(lookingAt.position.x < bodyTransform.position.x ? -1 : 1));
        }
    }

    public virtual void BehaviorStart_StickTo(direction forceDirection = direction.none) {

    }

    public virtual void BehaviorStart_Wander() {

    }

    public virtual void BehaviorStart_Pursue(NPC target, float time = 15, Action ActionBeforePursuit = null) {}

    public virtual void BehaviorStart_Follow(NPC target) {}

    public virtual void Dance(bool setTo = false, int BPM = 144) {}

    public virtual void Dab() {}


    public virtual void OnKicked(NPC kicker, Vector2 kickPosition, Vector2 kickDirection) {
        kickCount += 1;
    }

    public virtual void SetDepth(float zDepth) {
        transform.position = new Vector3(transform.position.x, transform.position.y, zDepth);
    }

    public virtual void Act(expressionEnum expression = expressionEnum.none, float time = 0, bool withBodyFX = false, bool showMark = false) {
        if (!expressionModule) { return; }

        if (time > 0) {
            expressionModule.ActWithTimer(expression, time);
        } else {
            expressionModule.Act(expression, false, withBodyFX || showMark);
        }
    }


    public void StartDialogue(dialogueSegment segment, NPC listener, DialMove WhoShouldMove = DialMove.Talker) {
        if (!dialogueModule) {
            throw new Exception(name + " has no dialogueModule!");
        }
        DialogueManager.S.LaunchDialogue(segment, dialogueModule, listener, WhoShouldMove);
    }

    public IEnumerator _WaitForDialogue(dialogueSegment segment, NPC listener = null, DialMove WhoShouldMove = DialMove.Talker) {
        DialogueManager.S.LaunchDialogue(segment, dialogueModule, listener, WhoShouldMove);
        while (DialogueManager.S.isPlaying) {
            yield return null;
        }
    }

    public IEnumerator _WaitForDialogue(string segment, dialogueType dialType, NPC listener, DialMove WhoShouldMove = DialMove.Talker) {
        DialogueManager.S.LaunchDialogue(segment, dialType, dialogueModule, listener, WhoShouldMove);
        while (DialogueManager.S.isPlaying) {
            yield return null;
        }
    }



    public void FX_PunchScale(Vector2 AddScale, float duration = 0.25f) {
        if (!autoJuicer) {
            return;
        }
        autoJuicer.Launch_Scale(AddScale, duration);
    }

    public void FX_Shake(float intensity_X = 0.075f, float intensity_Y = 0.075f, float duration = 0) {
        if (!autoJuicer) {
            return;
        }
        if (duration == 0) {
            autoJuicer.Launch_ConstantShake(intensity_X, intensity_Y);
        } else {
            autoJuicer.Launch_Shake(intensity_X, intensity_Y, duration);
        }
    }
    public void FX_KillShake() {
        if (!autoJuicer) {
            return;
        }
        autoJuicer.Kill_ConstantShake();
    }

    public void FX_BodyBounce(Vector2 bounceAdd, float duration = 0.25f) {
        if (!autoJuicer) {
            return;
        }
        autoJuicer.Launch_PosJump(bounceAdd, duration);
    }


    protected static Quaternion rayAvoidanceAngleRight = Quaternion.Euler(new Vector3 ( 0, 0, -15));
    protected static Quaternion rayAvoidanceAngleLeft = Quaternion.Euler(new Vector3 ( 0, 0, 15));  

    private RaycastHit2D[] RollRayHit = new RaycastHit2D[1];

    public void InstantRoll() {
        var piku = this as Piku;
        if (!piku) {return;}

        piku.isRolling = true;
        piku.legSystem.TuckIn(true);
        int hitCount = piku.bodyCollider.Raycast(Vector2.down, RollRayHit, piku.rayWalk, (int)piku.walkLayer);
        if (hitCount == 0) {return;}
        var newPos =new Vector2(bodyRb.position.x, RollRayHit[0].point.y + bodyCollider.bounds.extents.y);
        bodyRb.position = newPos;
    }

   public class StatePack
    {
        public bool isDancing = false;
        public int BPM;
        public Vector2 origin = Vector2.zero;
        public expressionEnum expression;
        public Transform intenseLook;
        public Transform passiveLook;
        public direction LastForceDirection;
        public System.Action LastBehaviorAction;
        public Vector2 AI_TargetPosition;

        public StatePack(NPC NPC, bool debug = false)
        {
            isDancing = NPC.isDancing;
            BPM = NPC.BPM;
            origin = NPC.originTemp;
            expression = NPC.CurrentExpression;
            intenseLook = NPC.GetIntenseLookTarget();
            passiveLook = NPC.GetPassiveLookTarget();

            LastBehaviorAction = NPC.LastBehaviorAction;
            LastForceDirection = NPC.forceOrientation;
            AI_TargetPosition = NPC.targetPos;
            if (debug) {Debug.Log($"{Time.fixedTime} - We <i>created</i> a state pack for <b>{NPC.name}</b>\nLook Intense: <i>{intenseLook}</i>\nLook Passive: <i>{passiveLook}</i>\nExpression: <i>{expression}</i>\n", NPC);}
        }
        public StatePack() {

        }
    }
}
