/*
 * Makes a ghost NPC float, bob and fade in or out. Start takes a private copy of the body material
 * so alpha changes affect only this ghost, and hooks targeting events so the ghost stares at
 * whoever targets it and refuses talk unless fully visible. Disappear and Appear only set flags
 * and the face's eyes; Update then runs the fade each frame and, while any alpha remains, bobs the
 * body and the blend shapes. Hover pushes the rigidbody toward floatProcessedHeight, which Update
 * moves along the same sine as the visible bob.
 */
using UnityEngine;

public class Ghost : NPC
{
    // Prefabs & References
    public LayerMask    groundLayer;

    // Properties
    public float        floatHeight;
    public float        floatProcessedHeight;
    private Material    bodyMaterial;
    public bool         StartHidden;
    private bool        ShouldDisappear;
    private bool        isTransparent;
    [HideInInspector]
    public  bool        isUpdatingTransparency;
    private Color       bodyColor;
    public SkinnedMeshRenderer   SMR;
    private float       SMR_Left;
    private float       SMR_Right;

    /// <summary>
    /// Single-slot buffer for the ground ray in Hover, so no array is allocated each step.
    /// </summary>
    private RaycastHit2D[]  bodyRay = new RaycastHit2D[1];
    public float sinSpeed = 5f;
    public float sinAdd = 0.5f;
    private float _CurrentAlpha = 1f;
    /// <summary>
    /// Every write also writes alpha into the material, so setting this is what fades the ghost on
    /// screen.
    /// </summary>
    private float CurrentAlpha { get { return _CurrentAlpha; } set { _CurrentAlpha = value; bodyColor.a = _CurrentAlpha; bodyMaterial.color = bodyColor; }  }

#region Base
    public override void Start()
    {
        base.Start();
        // Renderer.material returns a per-instance copy; making it the shared material keeps later
        // color changes on this ghost only.
        bodyMaterial = bodyRenderer.material;
        bodyRenderer.sharedMaterial = bodyMaterial;
        bodyColor = bodyMaterial.color;
        if (StartHidden) { Disappear(true); }

        dialogueModule.actionModule.Event_OnTargeted += OnBeingLookedAt;
        dialogueModule.actionModule.Event_OnUntargeted += OnBeingUnlookedAt;
        dialogueModule.actionModule.CanBeTargetCheck += CheckTalk;
    }
    // Update
    public void Hover()
    {
        if (bodyCollider.Raycast(Vector2.down, bodyRay, 2.5f, groundLayer) > 0)
        {
            // Distance from the ground hit to the top of the body bounds, compared with the target
            // float height.
            float height = Mathf.Abs(bodyRay[0].point.y - ((Vector2)bodyBounds.max).y);
            float diff = floatProcessedHeight - height;
            if (Mathf.Abs(diff) < 0.1f)
            {
                isStandingUp = true;
            } else {
                isStandingUp = false;
            }
            // Spring-damper force: the offset term (plus a 0.18 bias) pushes up and the vertical
            // velocity term damps it. With diff 0 and zero velocity at a 0.02 step this gives
            // 10000 × 0.18 × 0.02 = 36 upward.
            bodyRb.AddForce(new Vector2(0, (10000f * (diff + 0.18f) - bodyRb.velocity.y * 1000f) * Time.fixedDeltaTime));
        }
    }
    public void Update()
    {
        UpdateTransparency();
        // While the ghost is fully invisible the bob and blend shapes are frozen.
        if(CurrentAlpha > 0)
        {
            bodyTransform.localPosition = Vector3.zero + Vector3.up * (Mathf.Sin(Time.time * sinSpeed) * sinAdd);
            UpdateSMR();
            floatProcessedHeight = floatHeight + Mathf.Sin(Time.time * sinSpeed) * sinAdd;
        }
    }
    public void UpdateTransparency()
    {
        if (!isUpdatingTransparency)
            return;

        if (ShouldDisappear)
        {
            if (CurrentAlpha > 0)
            {
                // MoveTowards with Time.deltaTime changes alpha by 1 per second, so a full fade
                // takes one second.
                CurrentAlpha = Mathf.MoveTowards(CurrentAlpha, 0f, Time.deltaTime);
            }
            else {
                ShouldDisappear     = false;
                // Marks the ghost as hidden so a later Appear fades it back in through the branch
                // below.
                isTransparent       = true;
                isUpdatingTransparency = false;
                CurrentAlpha = 0f;
            }
        }
        else
        if (isTransparent)
        {
            if (CurrentAlpha < 1f)
            {
                CurrentAlpha        = Mathf.MoveTowards(CurrentAlpha, 1f, Time.deltaTime);
            }
            else {
                CurrentAlpha        = 1f;
                isUpdatingTransparency = false;
                isTransparent       = false;
            }
        }
    }
    public void UpdateSMR()
    {
        // Velocity rotated into the body's frame, so lean follows movement relative to the body.
        // Example: maxSpeed 5, x velocity −2.5 gives a left weight target of Clamp01(0.5) × 100 =
        // 50 and a right target of 0.
        float velocity = (bodyTransform.rotation * bodyRb.velocity).x;
        SMR_Left      = Mathf.MoveTowards(SMR_Left, Mathf.Clamp01(velocity / -maxSpeed) * 100f, (float)maxSpeed);
        SMR_Right     = Mathf.MoveTowards(SMR_Right, Mathf.Clamp01(velocity / maxSpeed) * 100f, (float)maxSpeed);
        SMR.SetBlendShapeWeight(0, SMR_Left);
        SMR.SetBlendShapeWeight(1, SMR_Right);
    }
#endregion
#region Utils
    private void     OnBeingLookedAt(NPC npc, int param)
    {
        LookIntenselyAt(npc);
    }
    private void OnBeingUnlookedAt(NPC npc, int param) {
    }
    public void      Disappear(bool instant = false)
    {
        // Instant hide sets isTransparent so that a later non-instant Appear fades in.
        if (instant) { CurrentAlpha = 0f; isTransparent = true; Face.eyes.Disappear(); return; }
        isUpdatingTransparency  = true;
        ShouldDisappear         = true;
        Face.eyes.Disappear();
    }
    public void      Appear(bool instant = false)
    {
        if (instant) { CurrentAlpha = 1f; ShouldDisappear = false; isTransparent = false; isUpdatingTransparency = false; Face.eyes.Appear(); return; }
        isUpdatingTransparency = true;
        ShouldDisappear         = false;
        isTransparent           = true;
        Face.eyes.Appear();
    }
    public bool      CheckTalk(NPC npc, int param)
    {
        // Registered as CanBeTargetCheck, so a ghost that is hidden or partly faded can't be
        // targeted.
        if(CurrentAlpha < 1)
        {
            return false;
        }
        return true;
    }
    public void      Teleport(Transform position)
    {
        Teleport(position.position);
    }
    public void      Teleport(Vector2 position)
    {
        // Raises the ghost by floatHeight so it arrives at hover height rather than at ground
        // level.
        bodyRb.position = position + Vector2.up * floatHeight;
    }
    #endregion
}
