/*
 * Draws a 2D leg as a ribbon mesh running base, knee, foot, toes, with the foot carried by a
 * Rigidbody2D and the knee solved every frame. In LateUpdate, UpdateKnee moves the knee along a
 * damped spring toward an elliptical bend height. UpdateMesh then rebuilds the twelve vertices
 * from the line transforms, unless legSystem reports ShouldSleep. InitMesh must run first, and
 * Start calls it, because UpdateMesh reuses that mesh and its fixed triangles. Update_BendKnees
 * and Update_Swim take the owning NPC and set the foot velocity so the foot reaches a target in
 * one fixed step, stopping short at obstacles found by a linecast.
 */
using UnityEngine;

public class Leg : MonoBehaviour
{
    public LegSystem legSystem;
    public Transform selfTransform;
    // Refererences
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public MeshRenderer toeRenderer;
    public MeshRenderer kneeRenderer;
    public MeshRenderer footRenderer;

    public bool shouldUpdate = true;
    public bool startTuckedIn;
    public bool isTuckedIn;
    public bool isKicking;
    public bool isWalking;

    // Visuals
    public float height = 1;
    public float width;
    public int orientation;
    public Material material;

    // Components
    public Transform baseTransform;
    public Rigidbody2D baseRb;
    public Transform kneeTransform;
    public Transform kneeLineTransform;
    public Vector2 kneePosOnStart;
    public Transform footTransform;
    public Transform footLineTransform;
    public Rigidbody2D footRb;
    public SpringJoint2D footJoint;
    public Vector2 footPosOnStart;
    public Transform toesTransform;
    public Transform toesLineTransform;
    public Transform footTargetTransform;
    public bool isUsedForAction;

    // Data
    public float offsetY;
    public bool isOnGround;

    // Mesh
    Mesh mesh;
    /// <summary>
    /// Twelve vertices form five quads: three along the segments plus two joint quads at the knee
    /// and foot. That makes ten triangles and thirty indices.
    /// </summary>
    Vector3[] vertices = new Vector3[12];
    int[] tris = new int[30];
    Vector3[] normals = new Vector3[12];

    Quaternion ninetyDeg = Quaternion.Euler(0, 0, 90);
    Quaternion minusNinetyDeg = Quaternion.Euler(0, 0, -90);

    public Vector3 basePosAtStart;

    /// <summary>
    /// Spring constants for the knee. knee_k is stiffness and knee_damp multiplies the knee
    /// velocity once per LateUpdate.
    /// </summary>
    float knee_mass = 1.0f;
    public float knee_k = 0.2f;
    public float knee_damp = 0.7f;
    float knee_lerp = 0.5f;
    [Range(0, 1.0f)]
    public float knee_maxBend = 1.0f;

    public Collider2D kickCollider;

    /// <summary>
    /// Write-only switch. It hides only the main leg renderer, leaving the toe, knee and foot
    /// renderers as they are.
    /// </summary>
    public bool shouldBeVisible
    {
        set
        {
            shouldUpdate = value;
            meshRenderer.enabled = value;
        }
    }
    /// <summary>
    /// The mesh has to exist before the first LateUpdate calls UpdateMesh.
    /// </summary>
    void Start()
    {               
        InitMesh();
        basePosAtStart = baseTransform.localPosition;

        if (startTuckedIn)
            InstantTuckedIn();
    }

    /// <summary>
    /// Velocities are cleared along with the type change, so a body switched back to dynamic starts
    /// at rest.
    /// </summary>
    public void SetBodytype(RigidbodyType2D type)
    {
        footRb.bodyType = type;
        footRb.velocity = Vector2.zero;
        footRb.angularVelocity = 0f;
    }    

    public void KillVelocity()
    {
        footRb.velocity = Vector2.zero;
        footRb.angularVelocity = 0f;
    }    

    /// <summary>
    /// Reparents knee and foot under selfTransform and puts both at footPosOnStart. The knee is
    /// moved again by UpdateKnee in the next LateUpdate.
    /// </summary>
    public void ResetPos()
    {
        Transform footTr = footTransform, kneeTr = selfTransform;
        kneeTransform.parent = kneeTr;

        footTr.parent = selfTransform;
        footTransform.localPosition = footPosOnStart;
        kneeTransform.localPosition = footPosOnStart;
    }

    /// <summary>
    /// Only reparents. Setting parent this way keeps the current world positions.
    /// </summary>
    public void BackToParent()
    {
        Transform footTr = footTransform, kneeTr = selfTransform;
        kneeTransform.parent = kneeTr;
        footTr.parent = selfTransform;
    }

    /// <summary>
    /// Requires legSystem. Its position is converted into this leg's local space with z dropped,
    /// and both foot and knee are snapped there with a kinematic foot and a cleared foot rotation.
    /// </summary>
    public void InstantTuckedIn()
    {
        SetBodytype(RigidbodyType2D.Kinematic);
        footRb.velocity = Vector2.zero;

        Vector3 targetPos = selfTransform.InverseTransformPoint(legSystem.selfTransform.position);
        targetPos.z = 0;

        Transform footTr = footTransform, kneeTr = selfTransform;
        kneeTransform.parent = kneeTr;

        footTr.parent = selfTransform;
        footTransform.localPosition = targetPos;
        kneeTransform.localPosition = targetPos;
        footTransform.localEulerAngles = Vector3.zero;

        isTuckedIn = true;
    }

    /// <summary>
    /// Mirrors only the toe offset. The stored orientation also signs the knee bend and the foot
    /// rotations in the Update_ methods.
    /// </summary>
    public void Flip(int direction)
    {
        if (orientation == direction)
            return;

        toesTransform.localPosition = new Vector2(direction * Mathf.Abs(toesTransform.localPosition.x), toesTransform.localPosition.y);
        orientation = direction;
    }

    float knee_velocity;
    float knee_lerpedHeight;

    /// <summary>
    /// Creates a fresh mesh and fills the fixed triangle list, assigned toe quad first. All normals
    /// face -Z, toward a camera looking down +Z.
    /// </summary>
    public void InitMesh()
    {

        mesh = new Mesh();
        mesh.name = gameObject.name;
        vertices = new Vector3[12];
        tris = new int[30];
        normals = new Vector3[12];

        SetVertices();

        mesh.vertices = vertices;

        tris[18] = 0;
        tris[19] = 2;
        tris[20] = 1;

        tris[21] = 2;
        tris[22] = 3;
        tris[23] = 1;

        tris[24] = 2;
        tris[25] = 4;
        tris[26] = 3;

        tris[27] = 4;
        tris[28] = 5;
        tris[29] = 3;


        tris[12] = 4;
        tris[13] = 6;
        tris[14] = 5;

        tris[15] = 6;
        tris[16] = 7;
        tris[17] = 5;


        tris[6] = 6;
        tris[7] = 8;
        tris[8] = 7;

        tris[9] = 8;
        tris[10] = 9;
        tris[11] = 7;


        tris[0] = 8;
        tris[1] = 10;
        tris[2] = 9;

        tris[3] = 10;
        tris[4] = 11;
        tris[5] = 9;

        mesh.triangles = tris;

        for (int i = 0; i < normals.Length; i++)
            normals[i] = -Vector3.forward;

        mesh.normals = normals;
        meshFilter.sharedMesh = mesh;
    }

    /// <summary>
    /// Only vertex positions change per frame. Bounds are recalculated so culling follows the
    /// moving leg.
    /// </summary>
    public void UpdateMesh()
    {
        SetVertices();
        mesh.vertices = vertices;
        meshFilter.sharedMesh = mesh;
        mesh.RecalculateBounds();
    }



    Matrix4x4 matrix;
    Vector3 direction;
    Vector3 basePosition;
    Vector3 kneeLinePosition;
    Vector3 toesLinePosition;
    Vector3 footLinePosition;
    /// <summary>
    /// Moves the line transforms onto the base's z plane, which writes back to them. It converts
    /// all four points into selfTransform space. Each end of a segment is then offset by half the
    /// width along the perpendicular (dy,-dx). For a direction of (0,1) and width 0.2, the two
    /// vertices sit 0.1 to the right and left of the point.
    /// </summary>
    private void SetVertices()
    {

        basePosition = baseTransform.position;
        kneeLinePosition = kneeLineTransform.position;
        footLinePosition = footLineTransform.position;
        toesLinePosition = toesLineTransform.position;

        kneeLinePosition.z = footLinePosition.z = toesLinePosition.z = basePosition.z;
        kneeLineTransform.position = kneeLinePosition;
        footLineTransform.position = footLinePosition;
        toesLineTransform.position = toesLinePosition;

        matrix = selfTransform.worldToLocalMatrix;

        basePosition = matrix.MultiplyPoint3x4(basePosition);
        kneeLinePosition = matrix.MultiplyPoint3x4(kneeLinePosition);
        footLinePosition = matrix.MultiplyPoint3x4(footLinePosition);
        toesLinePosition = matrix.MultiplyPoint3x4(toesLinePosition);

        direction = (basePosition - kneeLinePosition).normalized;

        float halfWidth = width * 0.5f;

        Vector3 perpindicularDirection = direction;
        perpindicularDirection.z = 0;
        perpindicularDirection.x *= halfWidth;
        perpindicularDirection.y *= halfWidth;

        vertices[0].x = basePosition.x + perpindicularDirection.y;
        vertices[0].y = basePosition.y - perpindicularDirection.x;
        vertices[0].z = 0;

        vertices[1].x = basePosition.x - perpindicularDirection.y;
        vertices[1].y = basePosition.y + perpindicularDirection.x;
        vertices[1].z = 0;

        vertices[2].x = kneeLinePosition.x + perpindicularDirection.y;
        vertices[2].y = kneeLinePosition.y - perpindicularDirection.x;
        vertices[2].z = 0;

        vertices[3].x = kneeLinePosition.x - perpindicularDirection.y;
        vertices[3].y = kneeLinePosition.y + perpindicularDirection.x;
        vertices[3].z = 0;

        // Vertices 2/3 and 4/5 share the knee point but use different segment directions, so the
        // joint quad between them covers the gap at the bend. The foot joint repeats this with 6/7
        // and 8/9.
        direction = (kneeLinePosition - footLinePosition).normalized;
        perpindicularDirection.x = direction.x * halfWidth;
        perpindicularDirection.y = direction.y * halfWidth;

        vertices[4].x = kneeLinePosition.x + perpindicularDirection.y;
        vertices[4].y = kneeLinePosition.y - perpindicularDirection.x;
        vertices[4].z = 0;

        vertices[5].x = kneeLinePosition.x - perpindicularDirection.y;
        vertices[5].y = kneeLinePosition.y + perpindicularDirection.x;
        vertices[5].z = 0;

        vertices[6].x = footLinePosition.x + perpindicularDirection.y;
        vertices[6].y = footLinePosition.y - perpindicularDirection.x;
        vertices[6].z = 0;

        vertices[7].x = footLinePosition.x - perpindicularDirection.y;
        vertices[7].y = footLinePosition.y + perpindicularDirection.x;
        vertices[7].z = 0;

        direction = (footLinePosition - toesLinePosition).normalized;
        perpindicularDirection.x = direction.x * halfWidth;
        perpindicularDirection.y = direction.y * halfWidth;

        vertices[8].x = footLinePosition.x + perpindicularDirection.y;
        vertices[8].y = footLinePosition.y - perpindicularDirection.x;
        vertices[8].z = 0;

        vertices[9].x = footLinePosition.x - perpindicularDirection.y;
        vertices[9].y = footLinePosition.y + perpindicularDirection.x;
        vertices[9].z = 0;

        vertices[10].x = toesLinePosition.x + perpindicularDirection.y;
        vertices[10].y = toesLinePosition.y - perpindicularDirection.x;
        vertices[10].z = 0;

        vertices[11].x = toesLinePosition.x - perpindicularDirection.y;
        vertices[11].y = toesLinePosition.y + perpindicularDirection.x;
        vertices[1].z = 0;
    }

    /// <summary>
    /// The knee is placed before the mesh is rebuilt, so the mesh uses this frame's knee. While
    /// legSystem sleeps, the knee still moves but the mesh is left unchanged.
    /// </summary>
    void LateUpdate()
    {
        UpdateKnee();

        if (legSystem)
        {
            if(!legSystem.ShouldSleep)
                UpdateMesh();
        }            

        else
            UpdateMesh();
    }

    Vector2 knee_legDirection;
    Vector2 knee_kneeDirection;
    public bool debuglog;
    /// <summary>
    /// The goal bend follows an ellipse over the base-to-foot distance, signed by -orientation.
    /// Distance 0 gives height/2. Distance height/2 gives about 0.433*height. Distance height or
    /// more gives 0, a straight leg. The knee sits at the midpoint plus the sideways perpendicular
    /// times the spring-smoothed height. A zero-length leg normalizes to zero, leaving the knee at
    /// the midpoint.
    /// </summary>
    void UpdateKnee()
    {
        knee_legDirection = footTransform.position - baseTransform.position;

        float dist = knee_legDirection.magnitude;

        knee_kneeDirection.x = knee_legDirection.y;
        knee_kneeDirection.y = -knee_legDirection.x;
        knee_kneeDirection.Normalize();

        // Ellipse Generation
        float alpha = Mathf.Clamp01(1.0f - (dist / height));
        alpha -= 1.0f;
        float targetHeightGoal = Mathf.Sqrt(1.0f - alpha * alpha) * (height * 0.5f);

        targetHeightGoal *= -orientation;

        float diff = knee_lerpedHeight - targetHeightGoal;
        float force = -knee_k * (diff);
        float acceleration = force / knee_mass;
        knee_velocity = knee_damp * (knee_velocity + acceleration);

        knee_lerpedHeight = knee_lerpedHeight + knee_velocity;
        knee_lerpedHeight *= knee_maxBend;

        Vector3 kneePosition = Vector2.Lerp(baseTransform.position, footTransform.position, 0.5f) + knee_kneeDirection * knee_lerpedHeight;

        kneePosition.z = kneeTransform.position.z;

        kneeTransform.position = kneePosition;

        if(debuglog)
        {
            float distance1 = Vector2.Distance(baseTransform.position, kneeTransform.position);
            float distance2 = Vector2.Distance(kneeTransform.position, footTransform.position);
            Debug.Log("Distance base --> knee: " + distance1 + " / Distance knee --> foot : " + distance2 + "\nTOTAL: " + (distance2 + distance1) + " / " + height);
        }
    }

    #region Specific Leg Functions

    Vector2 FallPos_Foot;

    public void Update_BendKnees(NPC npc, int relativeOrientation, bool isSurprised, int legIndex)
    {
        if(isSurprised)
        {
            Update_SurpriseJump(npc, relativeOrientation, legIndex);
            return;
        }

        Update_NormalJump(npc, relativeOrientation, legIndex);
    }

    public bool shouldBend;
    public bool shouldCycleWhenFalling;

    // Rays
    RaycastHit2D[] rayHitBendKneesFall = new RaycastHit2D[1];

    /// <summary>
    /// The target is half the height below the base along the NPC's down axis. Below -10 units/s,
    /// the foot also circles at up to height/4 radius. The weight runs from 0 at -10 to 1 at -20,
    /// so -15 gives height/8. The phase is fixedTime times 25 radians per second, and each leg
    /// index adds 180 degrees, so legs 0 and 1 move opposite.
    /// </summary>
    private void Update_NormalJump(NPC npc, int relativeOrientation, int legIndex)
    {
        FallPos_Foot = baseTransform.position;

        // Offset foot X towards center
        FallPos_Foot.x += -npc.bodyTransform.up.x * (height * 0.5f);
        FallPos_Foot.y += -npc.bodyTransform.up.y * (height * 0.5f);

        // If falling quickly, cycle the legs
        if (shouldCycleWhenFalling)
        {
            if (npc.bodyRb.velocity.y < -10.0f)
            {
                // Lerp between 0 and 1 using velocity
                float lerp = Mathf.InverseLerp(-10.0f, -20.0f, npc.bodyRb.velocity.y);

                // Get Offset based on time and leg index
                float impulseX = (Time.fixedTime * 25 * Mathf.Rad2Deg) % 360.0f;
                impulseX += (180) * legIndex;

                // Multiply by lerp
                FallPos_Foot.x += Mathf.Sin(impulseX * relativeOrientation * Mathf.Deg2Rad) * lerp * (height * 0.25f);
                FallPos_Foot.y += Mathf.Cos(impulseX * relativeOrientation * Mathf.Deg2Rad) * lerp * (height * 0.25f);
            }
        }

        // Linecast
        if (Physics2D.LinecastNonAlloc(baseRb.position, FallPos_Foot, rayHitBendKneesFall, GameManager.Layer_AllObstacles) > 0)
            FallPos_Foot = rayHitBendKneesFall[0].point + (Vector2)npc.bodyTransform.up * 0.1f;

        // Push Foot
        footRb.velocity = (FallPos_Foot - footRb.position) / Time.fixedDeltaTime;
        footRb.rotation = npc.bodyRb.rotation - 15f * orientation;
    }

    /// <summary>
    /// The target is the full height straight down the base's own axis, tilted 17 degrees by the
    /// orientation sign.
    /// </summary>
    private void Update_SurpriseJump(NPC npc, int relativeOrientation, int legIndex)
    {
        // Get Local direction
        Vector2 offset;

        offset = baseTransform.position + baseTransform.up * (-height) - baseTransform.position;

        FallPos_Foot = (Vector2)(baseTransform.position + Quaternion.AngleAxis(17 * orientation, Vector3.forward) * (Vector3)offset);

        // Linecast
        if (Physics2D.LinecastNonAlloc(baseRb.position, FallPos_Foot, rayHitBendKneesFall, GameManager.Layer_AllObstacles) > 0)
            FallPos_Foot = rayHitBendKneesFall[0].point + (Vector2)npc.bodyTransform.up * 0.1f;

        // Push Foot
        footRb.velocity = (FallPos_Foot - footRb.position) / Time.fixedDeltaTime;
        footRb.rotation = npc.bodyRb.rotation + 5f * orientation;
    }

    /// <summary>
    /// The target is below the base, full height on x and height minus 0.5 on y. A 0.25 circle
    /// driven by angle in radians is added, and the result is clamped no higher than the body so
    /// the foot stays below it.
    /// </summary>
    public void Update_Swim(NPC npc, float angle)
    {
        FallPos_Foot = baseTransform.position;

        // Offset foot X towards center
        FallPos_Foot.x -= baseTransform.up.x * height;
        FallPos_Foot.y -= baseTransform.up.y * (height - 0.5f);

        // Swim
        FallPos_Foot.x += Mathf.Sin(angle * orientation) * 0.25f;
        FallPos_Foot.y += Mathf.Cos(angle * orientation) * 0.25f;

        // Chk position higher than head
        if (FallPos_Foot.y > npc.bodyRb.position.y)
            FallPos_Foot.y = npc.bodyRb.position.y;

        // Linecast
        if (Physics2D.LinecastNonAlloc(baseRb.position, FallPos_Foot, rayHitBendKneesFall, GameManager.Layer_AllObstacles) > 0)
            FallPos_Foot = rayHitBendKneesFall[0].point + (Vector2)npc.bodyTransform.up * 0.1f;

        // Push Foot
        footRb.velocity = (FallPos_Foot - footRb.position) / Time.fixedDeltaTime;
        footRb.rotation = npc.bodyRb.rotation - 45f * orientation;
    }
    #endregion
}
