/*
 * A kickable box that cycles through a shared set of materials until Piku kicks it. A kick toggles
 * its activated state and plays a short hop-and-squash animation in FixedUpdate. Activation is
 * reported to the owning manager, which calls SetupScroll once and Scroll on a timer. Activated
 * boxes keep their current material. The component disables itself whenever it is not hopping, so
 * FixedUpdate only does work during a hop.
 */
using UnityEngine;



public class ScrollBox_Box : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public MeshFilter meshFilter;
    public Transform boxTransform;

    public ParticleSystem particles;

    public Vector2 positionOnStart;
    public Rigidbody2D rb;

    private bool isJumping = false;
    private float jump_currentTime = 0;
    public float jump_duration = .25f;
    public AnimationCurve jumpCurve;
    public float jumpAdd = 0.5f;

    [ReadOnly]
    public bool isActivated;

    public KickModule km;

    [HideInInspector]
    public ScrollBox_Manager manager;

    [Space]
    [ReadOnly]
    public int ScrollIndex;
    public Material[] scrollMaterials;

    public void Start()
    {
        // The rest position is recorded once. Every hop is offset from it and StopJumping snaps
        // back to it, so the box must not be moved elsewhere after Start.
        positionOnStart = rb.position;
        km.Event_Kicked += OnKick;
    }

    public void OnKick(NPC kicker, Vector2 position, Vector2 direction)
    {
        // Kicks that land during a hop are ignored, so isActivated cannot toggle twice within one
        // animation.
        if (isJumping) return;

        if (kicker.IsPiku())
        {
            MakeItjump();
        }
    }

    private Vector3 currentScale = Vector3.one;
    public void FixedUpdate()
    {
        if (!isJumping)
        {
            this.enabled = false;
            return;
        }

        if (jump_currentTime >= jump_duration)
        {
            StopJumping();
            return;
        }

        float lerp = jump_currentTime / jump_duration;
        rb.MovePosition(positionOnStart + (Vector2.up * jumpCurve.Evaluate(lerp) * jumpAdd));
        // The scale starts at 1.2 on both axes and eases back to 1 over the hop, while the curve
        // lifts the box by up to jumpAdd units.
        currentScale.x = currentScale.y = Mathf.Lerp(1.2f, 1f, EasingFunction.EaseOutQuart(0f, 1f, lerp));
        boxTransform.localScale = currentScale;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step. With a 0.02 step, a 0.25 s
        // hop lasts about 13 physics steps.
        jump_currentTime += Time.deltaTime;
    }

    public void MakeItjump()
    {
        isJumping = true;
        jump_currentTime = 0;
        this.enabled = true;

        // Each accepted kick flips the state, so a second kick deactivates the box and lets it
        // scroll again. The manager is told only when the box becomes activated.
        isActivated = !isActivated;
        if (isActivated && manager)
        {
            manager.BoxKicked();
        }
    }

    public void StopJumping()
    {
        isJumping = false;
        particles.Play();
        rb.MovePosition(positionOnStart);
        currentScale = Vector3.one;
        boxTransform.localScale = currentScale;
        this.enabled = false;
    }

    public void SetupScroll(Material[] mats)
    {
        scrollMaterials = mats;
        // Each box starts on a random material. The array must not be empty.
        ScrollIndex = Random.Range(0, scrollMaterials.Length);
        SetMaterial(scrollMaterials[ScrollIndex]);
    }

    public void Scroll()
    {
        if (isActivated) return;

        ScrollIndex++;
        // The index wraps around: with 3 materials it goes 1, 2, 0.
        if (ScrollIndex >= scrollMaterials.Length) ScrollIndex = 0;
        SetMaterial(scrollMaterials[ScrollIndex]);
    }

    public void SetMaterial(Material newMat)
    {
        // Assigning sharedMaterial swaps the asset without creating a per-renderer material copy.
        meshRenderer.sharedMaterial = newMat;
    }
}
