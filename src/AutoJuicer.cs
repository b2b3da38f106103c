/*
 * Drives short additive animations on one transform's local position, Euler rotation and scale,
 * each measured from a reference pose captured once at initialization. Each Launch_ method stores
 * its effect's amplitude, duration and easing in that effect's own fields, sets the effect's
 * running flag and enables the component. The Unity callback that matches updateType then calls
 * UpdateAnimations. UpdateAnimations rebuilds the pose from the reference each frame, lets every
 * running effect add its offset, and writes back only the properties that changed. When no effect
 * wrote anything, the component disables itself, so an idle juicer does no per-frame work until
 * the next Launch.
 */
#region

using System;
using Sirenix.OdinInspector;
using UnityEngine;

#endregion
public class AutoJuicer : MonoBehaviour
{

    #region Variables
    /// <summary>
    /// Type of timer update: FixedUpdate/Update/LateUpdate/Unity Scaled(Unscaled timer)
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Update()
        /// </summary>
        UPDATE,
        /// <summary>
        /// FixedUpdate()
        /// </summary>
        FIXEDUPDATE,
        /// <summary>
        /// LateUpdate()
        /// </summary>
        LATEUPDATE,
        /// <summary>
        /// Unscaled: relies on Time.unscaledDeltaTime instead of Time.deltaTime in Update()
        /// </summary>
        UNSCALED
    }

    /// <summary>
    /// When left empty, Initialize falls back to this component's own transform, so the juicer
    /// animates the object it sits on.
    /// </summary>
    [AutoFind(typeof(Transform), true)]
    public Transform animatedTransform;

    /// <summary>
    /// Selects which single Unity callback advances the effects; the other callbacks return without
    /// doing anything.
    /// </summary>
    [Space][EnumPaging]
    public UpdateType updateType;

    [Space]
    public bool useRefPosition;

    [ShowIf("useRefPosition", true)]
    public Vector3 ref_startPosition = Vector3.one;

    public bool useRefScale;

    [ShowIf("useRefScale", true)]
    public Vector3 ref_startScale = Vector3.one;

    public bool useRefRotation;

    [ShowIf("useRefRotation", true)]
    public Vector3 ref_startRotation = Vector3.zero;

    /// <summary>
    /// When true, Update_PosJump multiplies the jump amplitude by posJump_customCurve, evaluated at
    /// the 0-to-1 progress, instead of using the built-in sine arc. The curve must then be
    /// assigned, and its value at 1 sets where the jump ends.
    /// </summary>
    [Space]
    [LabelText("Use custom curve for PosJump")]
    public bool posJump_UseCustomCurve;

    [ShowIf("posJump_UseCustomCurve", true)]
    public AnimationCurve posJump_customCurve;


    #region Launch specific animation

    #region lets add some colors

    [Serializable]
    public class JuiceEffects
    {
        [Serializable]
        public class SingleEffect
        {
            /// <summary>
            /// type decides which launch call runs and which of the other fields it reads: JUMP_POS
            /// ignores juiceEasing, CONST_SHAKE uses only amplitude x and y, and only WIGGLE reads
            /// speedMultiplier.
            /// </summary>
            public AnimationTypes type = AnimationTypes.WIGGLE;
            public Vector3 amplitude = new Vector3(0.05f, 0.05f, 0f);
            public float duration = 0.5f;

            [ShowIf("type", AnimationTypes.WIGGLE, true)]
            public float speedMultiplier = 1f;

            public EasingTypes juiceEasing = EasingTypes.LINEAR;

            public void Launch(AutoJuicer autoJuicer)
            {
                switch (type)
                {
                    case AnimationTypes.POSITION:
                        autoJuicer.Launch_Position(amplitude, duration, juiceEasing);
                        break;
                    case AnimationTypes.ROTATION:
                        autoJuicer.Launch_Rotation(amplitude, duration, juiceEasing);
                        break;
                    case AnimationTypes.SCALE:
                        autoJuicer.Launch_Scale(amplitude, duration, juiceEasing);
                        break;
                    case AnimationTypes.SHAKE:
                        autoJuicer.Launch_Shake(amplitude, duration, juiceEasing);
                        break;
                    case AnimationTypes.WIGGLE:
                        autoJuicer.Launch_Wiggle(amplitude, speedMultiplier, duration, juiceEasing);
                        break;
                    case AnimationTypes.JUMP_POS:
                        autoJuicer.Launch_PosJump(amplitude, duration);
                        break;
                    case AnimationTypes.CONST_SHAKE:
                        autoJuicer.Launch_ConstantShake(amplitude);
                        break;
                    // Reached only for an AnimationTypes value outside the listed ones, such as a
                    // cast integer; it plays a small fixed linear wiggle.
                    default:
                        autoJuicer.Launch_Wiggle(0.05f, 0.05f, 1f, 0.5f, EasingTypes.LINEAR);
                        break;
                }
            }
        }

        public AutoJuicer autoJuicer;
        public SingleEffect[] effects;

        /// <summary>
        /// Requires autoJuicer and effects to be assigned. Two entries of the same type share the
        /// juicer's single state slot for that type, so the later entry replaces the earlier one.
        /// </summary>
        public void Launch()
        {
            foreach (var juiceEffect in effects)
            {
                juiceEffect.Launch(autoJuicer);
            }
        }
    }
    #endregion

    /// <summary>
    /// Each effect keeps the same five pieces of state: a running flag, elapsed time, duration,
    /// amplitude and easing. Relaunching an effect resets its time to zero and overwrites the rest,
    /// so effects of one kind never stack.
    /// </summary>
    private bool position_isUpdating;

    private float position_duration;
    private float position_time;

    private Vector3 position_add;
    private EasingTypes position_easing;

    //----------
    private bool rotation_isUpdating;

    private float rotation_duration;
    private float rotation_time;

    private Vector3 rotation_add;
    private EasingTypes rotation_easing;

    //----------
    private bool scale_isUpdating;

    private float scale_duration;
    private float scale_time;

    private Vector3 scale_add;
    private EasingTypes scale_easing;

    //----------
    private bool shake_isUpdating;

    private float shake_duration;
    private float shake_time;

    private Vector3 shake_add;
    private EasingTypes shake_easing;

    //----------
    private bool wiggle_isUpdating;

    private float wiggle_duration;
    private float wiggle_time;

    private Vector3 wiggle_add;
    private float wiggle_speedMultiplier;
    private EasingTypes wiggle_easing;

    //----------
    private bool posJump_isUpdating;

    private float posJump_duration;
    private float posJump_time;

    private Vector3 posJump_add;

    //-----------
    private bool constantShake_isUpdating;
    /// <summary>
    /// Constant shake has no time or duration; it keeps running until Kill_ConstantShake or KillAll
    /// clears its flag.
    /// </summary>
    private Vector3 constantShake_add;

    #endregion

    /// <summary>
    /// Scratch pose rebuilt from the reference values at the start of every UpdateAnimations call;
    /// effects add into it through ref parameters.
    /// </summary>
    private Vector3 tempPosition = Vector3.zero;
    private Vector3 tempRotation = Vector3.zero;
    private Vector3 tempScale = Vector3.zero;

    /// <summary>
    /// Set by any effect that wrote into the matching scratch value this frame, and cleared once
    /// that value reaches the transform. When all three stay false, the component disables itself.
    /// </summary>
    private bool hasChanged_scale;
    private bool hasChanged_position;
    private bool hasChanged_rotation;

    /// <summary>
    /// Guards Initialize so the reference pose is not re-captured on every Launch. Later moves of
    /// the transform are not picked up, so animations keep returning to the captured pose.
    /// </summary>
    private bool hasBeenInitialized;
    #endregion

    #region EasingFunctions
    /// <summary>
    /// Maps progress val in 0..1 to eased progress, using EasingFunction over the range 0 to 1.
    /// Callers use one minus this value, so the offset is full at progress 0 and shrinks as the
    /// eased value approaches 1.
    /// </summary>
    private float GetEasing(float val, EasingTypes easing)
    {
        switch (easing)
        {
            case EasingTypes.BACK_IN:
                return EasingFunction.EaseInBack(0, 1, val);
            case EasingTypes.BACK_OUT:
                return EasingFunction.EaseOutBack(0, 1, val);
            case EasingTypes.CUBIC_IN:
                return EasingFunction.EaseInCubic(0, 1, val);
            case EasingTypes.CUBIC_OUT:
                return EasingFunction.EaseOutCubic(0, 1, val);
            case EasingTypes.QUAD_IN:
                return EasingFunction.EaseInQuad(0, 1, val);
            case EasingTypes.QUAD_OUT:
                return EasingFunction.EaseOutQuad(0, 1, val);
            case EasingTypes.SPRING:
                return EasingFunction.Spring(0, 1, val);
            case EasingTypes.ELASTIC_IN:
                return EasingFunction.EaseInElastic(0, 1, val);
            case EasingTypes.ELASTIC_OUT:
                return EasingFunction.EaseOutElastic(0, 1, val);
            // LINEAR has no case and lands here, returning the progress unchanged.
            default:
                return val;
        }
    }
    #endregion


    #region MonoBehaviour

    /// <summary>
    /// Runs Initialize unconditionally, so the reference is captured again even if OnEnable or an
    /// early Launch call already did so. No update callback has run before Start, so the transform
    /// still holds its authored pose at this point.
    /// </summary>
    private void Start()
    {
        Initialize();
    }

    public enum EasingTypes
    {
        CUBIC_OUT,
        CUBIC_IN,
        QUAD_OUT,
        QUAD_IN,
        LINEAR,
        BACK_IN,
        BACK_OUT,
        SPRING,
        ELASTIC_IN,
        ELASTIC_OUT
    }

    /// <summary>
    /// Initialize the juicer, store default values, so we can reset them, etc..
    /// </summary>
    private void Initialize()
    {
        // Set first. Every Launch_ method and OnEnable check this flag, so an effect launched
        // before Start still has a reference pose and a transform to animate.
        hasBeenInitialized = true;

        if (!animatedTransform)
        {
            animatedTransform = transform;
        }

        if (!useRefPosition)
        {
            ref_startPosition = animatedTransform.localPosition;
        }

        if (!useRefScale)
        {
            ref_startScale = animatedTransform.localScale;
        }

        if (!useRefRotation)
        {
            ref_startRotation = animatedTransform.localEulerAngles;
        }

        // Seeds the scratch pose; UpdateAnimations overwrites it on every call anyway.
        tempPosition = ref_startPosition;
        tempRotation = ref_startRotation;
        tempScale = ref_startScale;
    }

    private void Update()
    {
        // UPDATE and UNSCALED both run here. UNSCALED uses Time.unscaledDeltaTime, so effects keep
        // moving while Time.timeScale is zero.
        if (updateType == UpdateType.UPDATE)
        {
            UpdateAnimations(Time.deltaTime);
        }
        else if (updateType == UpdateType.UNSCALED)
        {
            UpdateAnimations(Time.unscaledDeltaTime);
        }
    }

    private void FixedUpdate()
    {
        if (updateType != UpdateType.FIXEDUPDATE)
        {
            return;
        }

        // Time.fixedDeltaTime keeps durations measured in seconds at the physics step rate.
        UpdateAnimations(Time.fixedDeltaTime);
    }

    private void LateUpdate()
    {
        if (updateType != UpdateType.LATEUPDATE)
        {
            return;
        }

        UpdateAnimations(Time.deltaTime);
    }

    private void UpdateAnimations(float deltaTime)
    {
        // Starting from the reference on every call makes offsets absolute rather than cumulative.
        // A running effect never drifts, and a finished effect leaves nothing behind once the pose
        // is rewritten.
        tempPosition = ref_startPosition;
        tempRotation = ref_startRotation;
        tempScale = ref_startScale;

        // Jump, position, shake and constant shake all add into tempPosition, while scale and
        // wiggle both add into tempScale, so overlapping effects on one property sum their
        // offsets.
        if (posJump_isUpdating)
        {
            Update_PosJump(ref tempPosition, deltaTime);
        }

        if (position_isUpdating)
        {
            Update_Position(ref tempPosition, deltaTime);
        }

        if (shake_isUpdating)
        {
            Update_Shake(ref tempPosition, deltaTime);
        }

        if (rotation_isUpdating)
        {
            Update_Rotation(ref tempRotation, deltaTime);
        }

        if (scale_isUpdating)
        {
            Update_Scale(ref tempScale, deltaTime);
        }

        if (wiggle_isUpdating)
        {
            Update_Wiggle(ref tempScale, deltaTime);
        }

        if (constantShake_isUpdating)
        {
            Update_ConstantShake(ref tempPosition);
        }

        // Nothing ran this frame, so the component switches itself off. The frame in which an
        // effect finishes still writes its final offset; the disable happens on the following
        // call.
        if (!hasChanged_scale && !hasChanged_position && !hasChanged_rotation)
        {
            enabled = false;
            return;
        }

        // Only flagged properties are written, so a property that no effect touched keeps whatever
        // other code set on it. After a single Kill_ call, the transform keeps that effect's last
        // offset unless another effect on the same property writes again.
        if (hasChanged_position)
        {
            animatedTransform.localPosition = tempPosition;
            hasChanged_position = false;
        }

        if (hasChanged_rotation)
        {
            animatedTransform.localEulerAngles = tempRotation;
            hasChanged_rotation = false;
        }

        if (hasChanged_scale)
        {
            animatedTransform.localScale = tempScale;
            hasChanged_scale = false;
        }
    }

    #endregion
    #region ConstantShake
    /// <summary>
    /// Animation that never ends : shake the position between amplitude_X and amplitude_Y, eg:
    /// -amplitude_X < x < amplitude_X
    /// -amplitude_Y < y < amplitude_Y
    /// </summary>
    /// <param name="amplitude_X">Amplitude of X position</param>
    /// <param name="amplitude_Y">Amplitude of Y position</param>
    public void Launch_ConstantShake(float amplitude_X = 0.075f, float amplitude_Y = 0.075f)
    {
        // Every Launch_ method initializes on demand, so it works when called before Start.
        // Setting enabled lets a juicer that switched itself off resume.
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        constantShake_isUpdating = true;

        constantShake_add.x = amplitude_X;
        constantShake_add.y = amplitude_Y;

        enabled = true;
    }

    /// <summary>
    /// Only x and y of the amplitude are used.
    /// </summary>
    public void Launch_ConstantShake(Vector3 amplitude)
    {
        Launch_ConstantShake(amplitude.x, amplitude.y);
    }

    public void Update_ConstantShake(ref Vector3 pos)
    {
        // Picks fresh random offsets in the range minus amplitude to plus amplitude every frame,
        // centred on the reference pose and added on top of any other position effect. For
        // example, an amplitude of 0.075 keeps x within 0.075 of the rebuilt position.
        pos.x += UnityEngine.Random.Range(-constantShake_add.x, constantShake_add.x);
        pos.y += UnityEngine.Random.Range(-constantShake_add.y, constantShake_add.y);

        hasChanged_position = true;
    }
    #endregion

    #region PositionJump
    /// <summary>
    /// Make a jump in the position (appliedAmplitude = localPosition)
    /// </summary>
    /// <param name="amplitude">Amplitude added to default position</param>
    /// <param name="duration">Duration of the jump, in seconds</param>
    public void Launch_PosJump(Vector3 amplitude, float duration)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        posJump_add = amplitude;
        posJump_duration = duration;

        // Restarting the time lets a new jump interrupt a running one and begin again from its
        // start.
        posJump_time = 0f;

        posJump_isUpdating = true;

        enabled = true;
    }

    private void Update_PosJump(ref Vector3 tempPos, float deltaTime)
    {
        // Progress is read before time advances, so the first frame uses 0 and the last frame is
        // clamped to 1 and clears the running flag. Example with duration 0.5 and a steady
        // deltaTime of 0.1: progress goes 0, 0.2, 0.4, 0.6, 0.8, then 1 on the sixth frame, and
        // float rounding can add one more frame. Scale, position, rotation, shake and wiggle
        // follow the same pattern.
        float ratio = posJump_time / posJump_duration;

        if (ratio >= 1f)
        {
            ratio = 1f;
            posJump_isUpdating = false;
        }
        else
        {
            posJump_time += deltaTime;
        }

        // Only x and y are offset; the amplitude's z is ignored in both branches.
        if (posJump_UseCustomCurve)
        {
            tempPos.x += posJump_add.x * posJump_customCurve.Evaluate(ratio);
            tempPos.y += posJump_add.y * posJump_customCurve.Evaluate(ratio);
        }
        else
        {
            // Built-in arc. The first half scales the amplitude by EaseInOutSine over 0 to 0.5,
            // and the second half by one minus EaseInOutSine over 0.5 to 1. The offset therefore
            // rises through the first half and falls back as that second easing grows.
            if (ratio <= 0.5f)
            {
                tempPos.x += posJump_add.x * EasingFunction.EaseInOutSine(0f, 0.5f, ratio);
                tempPos.y += posJump_add.y * EasingFunction.EaseInOutSine(0f, 0.5f, ratio);
            }
            else
            {
                tempPos.x += posJump_add.x * (1 - EasingFunction.EaseInOutSine(0.5f, 1f, ratio));
                tempPos.y += posJump_add.y * (1 - EasingFunction.EaseInOutSine(0.5f, 1f, ratio));
            }
        }

        hasChanged_position = true;
    }
    #endregion

    #region Scale


    #region main
    /// <summary>
    /// Add amplitude to actual local scale, easing OUT
    /// </summary>
    /// <param name="amplitude">Amplitude to add.</param>
    /// <param name="duration">Duration in sec</param>
    /// <param name="easing">Type of easing</param>
    public void Launch_Scale(Vector3 amplitude, float duration, EasingTypes easing = EasingTypes.CUBIC_OUT)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        // The amplitude is added to the reference scale, not multiplied. For example, reference
        // (1,1,1) plus amplitude (0.2,0.2,0) starts at (1.2,1.2,1) and eases back.
        scale_add = amplitude;
        scale_duration = duration;

        scale_time = 0;
        scale_easing = easing;

        scale_isUpdating = true;
        enabled = true;
    }

    /// <summary>
    /// Runs before Start on first activation, so the reference is captured as soon as the object
    /// becomes active.
    /// </summary>
    private void OnEnable()
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }
    }

    private void Update_Scale(ref Vector3 tempScale, float deltaTime)
    {
        float ratio = scale_time / scale_duration;

        if (ratio >= 1f)
        {
            ratio = 1f;
            scale_isUpdating = false;
        }
        else
        {
            scale_time += deltaTime;
        }

        // Inverting the eased progress gives a full offset at the start that then decays. With
        // LINEAR at progress 0.6 the factor is 0.4, so an amplitude of 0.2 adds 0.08.
        ratio = 1 - GetEasing(ratio, scale_easing);

        tempScale.x += scale_add.x * ratio;
        tempScale.y += scale_add.y * ratio;
        tempScale.z += scale_add.z * ratio;

        hasChanged_scale = true;
    }

    #endregion
    #endregion

    #region Local Position
    /// <summary>
    /// This method adds amplitude to the localPosition (no effects on globalposition, if need more
    /// just use a parent gameObject)
    /// </summary>
    /// <param name="amplitude">Amplitude to be added</param>
    /// <param name="duration">Duration, in seconds</param>
    public void Launch_Position(Vector3 amplitude, float duration, EasingTypes easing = EasingTypes.CUBIC_OUT)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        // Offsets the local position, so the effect moves along with the parent.
        position_add = amplitude;
        position_duration = duration;

        position_time = 0;
        position_easing = easing;

        position_isUpdating = true;
        enabled = true;
    }

    private void Update_Position(ref Vector3 tempPosition, float deltaTime)
    {
        float ratio = position_time / position_duration;

        if (ratio >= 1f)
        {
            ratio = 1f;
            position_isUpdating = false;
        }
        else
        {
            position_time += deltaTime;
        }

        ratio = 1 - GetEasing(ratio, position_easing);

        tempPosition.x += position_add.x * ratio;
        tempPosition.y += position_add.y * ratio;
        tempPosition.z += position_add.z * ratio;

        hasChanged_position = true;
    }

    #endregion
    #region Rotation

    #region Main
    /// <summary>
    /// Rotate local angles by amplitude
    /// </summary>
    /// <param name="amplitude">Amplitude to be added</param>
    /// <param name="duration">Duration,in seconds</param>
    public void Launch_Rotation(Vector3 amplitude, float duration, EasingTypes easing = EasingTypes.ELASTIC_OUT)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        rotation_add = amplitude;
        rotation_duration = duration;

        rotation_time = 0;
        rotation_easing = easing;

        rotation_isUpdating = true;

        enabled = true;
    }

    private void Update_Rotation(ref Vector3 tempRotation, float deltaTime)
    {
        float ratio = rotation_time / rotation_duration;

        if (ratio >= 1f)
        {
            ratio = 1f;
            rotation_isUpdating = false;
        }
        else
        {
            rotation_time += deltaTime;
        }

        ratio = 1 - GetEasing(ratio, rotation_easing);

        // Angles are added to reference Euler angles read from localEulerAngles, which can be in
        // 0..360 form. For example, a reference z of 350 plus 20 writes 370, the same rotation as
        // 10.
        tempRotation.x += rotation_add.x * ratio;
        tempRotation.y += rotation_add.y * ratio;
        tempRotation.z += rotation_add.z * ratio;

        hasChanged_rotation = true;
    }

    #endregion
    #endregion

    #region Shake

    /// <summary>
    /// Create a random shake, eg:
    /// x position = intial position + difference between amplitudeX
    /// y position = intial position + difference between amplitudeY
    /// </summary>
    /// <param name="amplitude_X">Amplitude of X position</param>
    /// <param name="amplitude_Y">Amplitude of Y position</param>
    /// <param name="duration">Duration of the shake, in seconds</param>
    public void Launch_Shake(float amplitude_X, float amplitude_Y, float duration, EasingTypes easing = EasingTypes.CUBIC_OUT)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        // Only x and y of shake_add are ever assigned, so its z stays zero and Update_Shake's z
        // term adds nothing.
        shake_add.x = amplitude_X;
        shake_add.y = amplitude_Y;
        shake_duration = duration;

        shake_easing = easing;

        shake_isUpdating = true;
        shake_time = 0;

        enabled = true;
    }

    public void Launch_Shake(Vector3 amplitude, float duration, EasingTypes easing = EasingTypes.CUBIC_OUT)
    {
        Launch_Shake(amplitude.x, amplitude.y, duration, easing);
    }

    private void Update_Shake(ref Vector3 tempShake, float deltaTime)
    {
        float ratio = shake_time / shake_duration;

        if (ratio >= 1f)
        {
            ratio = 1f;
            shake_isUpdating = false;
        }
        else
        {
            shake_time += deltaTime;
        }

        ratio = 1 - GetEasing(ratio, shake_easing);

        // Adds a new random offset each frame within plus or minus the amplitude, shrunk by the
        // fading factor. For example, an amplitude of 0.1 at factor 0.5 lands within 0.05 of the
        // base.
        tempShake.x += UnityEngine.Random.Range(-shake_add.x, shake_add.x) * ratio;
        tempShake.y += UnityEngine.Random.Range(-shake_add.y, shake_add.y) * ratio;
        tempShake.z += UnityEngine.Random.Range(-shake_add.z, shake_add.z) * ratio;

        hasChanged_position = true;
    }
    #endregion

    #region Wiggle (Scale)

    /// <summary>
    /// Create a wiggle effect (it is just shake but add sin() and cos() before adding it to scale
    /// </summary>
    private void Update_Wiggle(ref Vector3 tempScale, float deltaTime)
    {
        // Same progress and stop logic as the other timed effects, but the result feeds a sine and
        // cosine oscillation on scale.
        float ratio = wiggle_time / wiggle_duration;

        if (ratio >= 1f)
        {
            ratio = 1f;
            wiggle_isUpdating = false;
        }
        else
        {
            wiggle_time += deltaTime;
        }

        ratio = 1 - GetEasing(ratio, wiggle_easing);

        // wiggle_time has already advanced this frame. The phase grows at 25 × speedMultiplier
        // radians per second, about four cycles a second at multiplier 1. x uses sine and y uses
        // cosine, so the two axes peak a quarter cycle apart; scale z is untouched.
        tempScale.x += Mathf.Sin(wiggle_time * 25f * wiggle_speedMultiplier) * (ratio * wiggle_add.x);
        tempScale.y += Mathf.Cos(wiggle_time * 25f * wiggle_speedMultiplier) * (ratio * wiggle_add.y);

        hasChanged_scale = true;
    }

    /// <summary>
    /// Starts the wiggle effect
    /// </summary>
    public void Launch_Wiggle(float amplitude_x = 0.5f, float amplitude_y = 0.5f, float speedMultiplier = 1f, float duration = 0.5f, EasingTypes easing = EasingTypes.LINEAR)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        // Restarting the time also restarts the oscillation phase, so a relaunch begins at sine 0
        // and cosine 1.
        wiggle_time = 0f;

        wiggle_add.x = amplitude_x;
        wiggle_add.y = amplitude_y;
        wiggle_speedMultiplier = speedMultiplier;
        wiggle_duration = duration;
        wiggle_easing = easing;

        wiggle_isUpdating = true;

        enabled = true;
    }

    /// <summary>
    /// The amplitude's z is dropped.
    /// </summary>
    public void Launch_Wiggle(Vector3 amplitude, float speedMultiplier, float duration, EasingTypes easing = EasingTypes.LINEAR)
    {
        Launch_Wiggle(amplitude.x, amplitude.y, speedMultiplier, duration, easing);
    }

    #endregion

    #region Kill everything

    /// <summary>
    /// Kill all the juice tweens, put the transform back to its reference position, rotation, scale
    /// </summary>
    [Button(ButtonSizes.Medium), HideInEditorMode]
    public void KillAll()
    {
        // Clearing every running flag first ensures no effect writes over the reset on a later
        // call.
        Kill_Wiggle();
        Kill_Position();
        Kill_Rotation();
        Kill_Scale();
        Kill_Shake();
        Kill_PosJump();
        Kill_ConstantShake();

        hasChanged_position = hasChanged_rotation = hasChanged_scale = false;

        // Writes the reference pose straight to the transform, because once the component is
        // disabled no UpdateAnimations call would restore it. animatedTransform must already be
        // set, which Initialize guarantees once it has run.
        animatedTransform.localPosition = ref_startPosition;
        animatedTransform.localEulerAngles = ref_startRotation;
        animatedTransform.localScale = ref_startScale;

        enabled = false;
    }

    /// <summary>
    /// Each Kill_ method only stops its effect from advancing; the transform is not reset here.
    /// </summary>
    public void Kill_Wiggle()
    {
        wiggle_isUpdating = false;
    }

    public void Kill_Position()
    {
        position_isUpdating = false;
    }

    public void Kill_Rotation()
    {
        rotation_isUpdating = false;
    }

    public void Kill_Scale()
    {
        scale_isUpdating = false;
    }

    public void Kill_Shake()
    {
        shake_isUpdating = false;
    }

    public void Kill_PosJump()
    {
        posJump_isUpdating = false;
    }

    public void Kill_ConstantShake()
    {
        constantShake_isUpdating = false;
    }

    #endregion

    #region Animations Types

    /// <summary>
    /// Selects which launch call a SingleEffect makes.
    /// </summary>
    public enum AnimationTypes
    {
        POSITION,
        ROTATION,
        SCALE,
        SHAKE,
        WIGGLE,
        JUMP_POS,
        CONST_SHAKE
    }
    #endregion
}
