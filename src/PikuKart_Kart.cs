/*
 * Drives a four-wheeled physics kart from player one's input. Update clears and rereads the
 * throttle and steer axes each frame, then eases the wheel meshes toward their suspension heights
 * and steer angle. FixedUpdate raycasts down from each wheel origin to apply spring and damping
 * forces, then pushes the body along its ground-aligned forward and adds yaw torque. Each Wheel
 * carries the values written in the physics step that the visual pass reads.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class PikuKart_Kart : MonoBehaviour
{
    public Transform transform_centerOfMass;
    public Transform transform_body;
    public Transform transform_rb;

    public float axis_horizontal;
    public float axis_vertical;

    public Wheel wheel_FL;
    public Wheel wheel_FR;
    public Wheel wheel_BL;
    public Wheel wheel_BR;

    public LayerMask layer_ground;
    public Rigidbody rb;

    public float maxSpeed = 6.5f;
    public float wheel_maxDistance = 1;
    public float wheel_radius = 0.25f;
    /// <summary>
    /// The front wheels turn toward this many degrees times the steer axis, so full lock is 25
    /// degrees.
    /// </summary>
    float wheel_maxAngle = 25f;

    public float steering_speed = 30f;
    public Vector3 drag = new Vector3(1.75f, 0, 1.75f);
    public bool debug = true;

    public float suspension_force = 1f;
    public float suspension_drag = 0.5f;
    public float suspension_desiredRatio = 0.25f;

    RaycastHit[] rayHit_car = new RaycastHit[1];

    /// <summary>
    /// Used only while a wheel is off the ground, to push that wheel's corner along its up axis.
    /// </summary>
    public float gravityForce = 15f;

    [Space()]
    public Vector3 velocity;
    public Vector3 localVelocity;
    public Vector3 angularVelocity;
    public Vector3 localAngularVelocity;

    float wheel_currentAngle;

    /// <summary>
    /// Starts false, so throttle comes from axis 33 until the controller-changed event reports a
    /// joystick for player 0.
    /// </summary>
    bool usingGamepad;

    [Serializable]
    public class Wheel
    {
        /// <summary>
        /// transform is the visible wheel, moved in its parent's local space; origin is where the
        /// ground ray starts, cast along its -up.
        /// </summary>
        public Transform transform;
        public Transform origin;

        [ReadOnly]
        public bool isTouchingGround;

        [NonSerialized]
        public Vector3 contactPoint;

        [NonSerialized]
        public float distanceToGround;

        [NonSerialized]
        public Vector3 contactNormal;

        [NonSerialized]
        public RaycastHit[] raycastHit = new RaycastHit[1];

        /// <summary>
        /// 1 when the ray hits at zero distance, falling to 0 at wheel_maxDistance, and 0 in the
        /// air.
        /// </summary>
        public float suspensionRatio = .5f;

        /// <summary>
        /// Local Y that the visible wheel is eased toward, in its parent's space.
        /// </summary>
        [NonSerialized]
        public float desiredPosition = -.5f;

        public void UpdateWheelPosition()
        {
            // The target has zero X and Z, so the wheel also drifts onto its parent's Y axis; the
            // rate of 15 per second moves it a frame-rate-dependent fraction of the gap each
            // frame.
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.up * desiredPosition, Time.deltaTime * 15f);
        }
    }

    private void Start()
    {
        // rb.centerOfMass is in the rigidbody's local space, so this assumes
        // transform_centerOfMass is a direct child of the rigidbody's transform.
        rb.centerOfMass = transform_centerOfMass.localPosition;
        PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;
    }

    public void Update()
    {
        // Axes are zeroed each frame so the gamepad path, which only adds and subtracts, starts
        // from zero.
        ResetInputs();
        PlayerInputs();

        // Rotations
        UpdateWheelsPosition();
    }

    private void FixedUpdate()
    {
        UpdateWheels();
        UpdateCar();
    }

    private void UpdateWheelsPosition ()
    {
        // Lerp current angle
        wheel_currentAngle = Mathf.Lerp(wheel_currentAngle, wheel_maxAngle * axis_horizontal, Time.deltaTime * 15);

        // Only the front wheels get the steer angle; the back wheels only follow suspension
        // height.
        Vector3 tmpAngle = Vector3.up * wheel_currentAngle;

        wheel_BL.UpdateWheelPosition();
        wheel_BR.UpdateWheelPosition();
        wheel_FL.UpdateWheelPosition();
        wheel_FR.UpdateWheelPosition();

        wheel_FL.transform.localEulerAngles = tmpAngle;
        wheel_FR.transform.localEulerAngles = tmpAngle;
    }

    void OnControllerChanged(int player)
    {
        if (player != 0)
            return;

        usingGamepad = PlayerManager.S.GetPlayer(0).isJoystick;
    }

    void ResetInputs()
    {
        axis_horizontal = 0f;
        axis_vertical = 0f;
    }

    void PlayerInputs()
    {
        if (usingGamepad)
        {
            // On gamepad the two buttons add +1 and -1, so holding both cancels to 0.
            if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButton(1))
                axis_vertical++;
            if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButton(4))
                axis_vertical--;
        }
        else
        {// Forward
            // Other controllers take throttle straight from axis 33, which can be analog.
            axis_vertical = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(33);
        }

        // Steering
        axis_horizontal = PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(0);
    }

    void UpdateCar()
    {
        // The kart counts as grounded if any of the four wheel rays hit.
        bool isAnyGrounded = wheel_BL.isTouchingGround || wheel_BR.isTouchingGround || wheel_FL.isTouchingGround || wheel_FR.isTouchingGround;
        Vector3 movementVector = isAnyGrounded ? transform_body.forward : transform_body.forward;

        // Take into account the terrain normal
        if (isAnyGrounded && Physics.RaycastNonAlloc(transform_body.position, -transform_body.up, rayHit_car, 5, layer_ground, QueryTriggerInteraction.Ignore) > 0)
        {
            // Projecting forward onto the ground plane found by a ray cast up to 5 units below the
            // body keeps the drive force along a slope instead of into it.
            movementVector = Vector3.ProjectOnPlane(movementVector, rayHit_car[0].normal);
        }

        if (debug)
            Debug.DrawRay(transform_body.position, movementVector * 7, Color.blue);

        // Apply Forces
        float desiredMovement = axis_vertical * maxSpeed;
        // Force is throttle times maxSpeed, so maxSpeed scales force rather than capping speed;
        // full throttle gives 6.5 by default.
        if (Mathf.Abs(desiredMovement) > 0f)
        {
            rb.AddForce(movementVector * desiredMovement);
        }

        // Apply Torques
        float desiredRotation = axis_horizontal * steering_speed * axis_vertical;
        // Yaw torque needs both steer and throttle, so the kart cannot turn while stationary and
        // steering flips when reversing: steer 1 with throttle -1 gives -30.
        if (Mathf.Abs(desiredRotation) > 0)
        {
            rb.AddRelativeTorque(0, desiredRotation, 0);
        }
    }

    void UpdateWheels()
    {
        Update_SingleWheel(wheel_FL);
        Update_SingleWheel(wheel_FR);
        Update_SingleWheel(wheel_BR);
        Update_SingleWheel(wheel_BL);
    }

    void Update_SingleWheel(Wheel wheel)
    {
        // The ray runs from the wheel origin along its -up for up to wheel_maxDistance, ignoring
        // triggers.
        wheel.isTouchingGround = Physics.RaycastNonAlloc(wheel.origin.position, -wheel.origin.up, wheel.raycastHit, wheel_maxDistance, layer_ground, QueryTriggerInteraction.Ignore) > 0;

        if (debug)
            Debug.DrawLine(wheel.origin.position, wheel.isTouchingGround ? wheel.raycastHit[0].point : wheel.origin.position - wheel.origin.up * wheel_maxDistance, wheel.isTouchingGround ? Color.green : Color.red);

        if (wheel.isTouchingGround)
        {
            wheel.distanceToGround = wheel.raycastHit[0].distance;
            wheel.contactPoint = wheel.raycastHit[0].point;
            wheel.contactNormal = wheel.raycastHit[0].normal;

            // With the default radius 0.25 and max distance 1, a hit at 0.25 puts the wheel at
            // local Y 0 and gives a ratio of 0.75.
            wheel.desiredPosition = -wheel.distanceToGround + wheel_radius;
            wheel.suspensionRatio = 1 - wheel.distanceToGround / wheel_maxDistance;

            // Damping subtracts the body's velocity at the contact point, times suspension_drag,
            // from the spring force.
            var drag = rb.GetPointVelocity(wheel.contactPoint) * suspension_drag;
            // Spring force grows linearly as the wheel compresses: full suspension_force at zero
            // distance, none at wheel_maxDistance.
            var force = wheel.contactNormal * suspension_force * (1 - wheel.distanceToGround / wheel_maxDistance);
            force = force - drag;

            rb.AddForceAtPosition(force, wheel.contactPoint);
        }
        else
        {
            // In the air the wheel hangs at full extension, local Y -0.75 with the defaults.
            wheel.desiredPosition = -wheel_maxDistance + wheel_radius;
            wheel.suspensionRatio = 0;

            // If the body's center is above the wheel origin in world Y, the corner is pushed
            // along the wheel's up, otherwise along its down, both with gravityForce.
            if (rb.position.y > wheel.origin.position.y)
                rb.AddForceAtPosition(wheel.origin.up * gravityForce, wheel.origin.position);
            else
                rb.AddForceAtPosition(wheel.origin.up * -gravityForce, wheel.origin.position);
        }

        // Marks the ground point implied by desiredPosition, drawn whether or not debug is set.
        DebugExtension.DebugWireSphere(wheel.origin.position + wheel.origin.up * (wheel.desiredPosition - wheel_radius), wheel.isTouchingGround ? Color.green : Color.red, 0.075f);

    }
}
