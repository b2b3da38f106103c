/*
 * A rope or bridge made of bodies joined one after the other between two pins; SnapLine2 holds the
 * last link to pinPoint2. A folded line keeps its links still at the first pin until Unfold lets
 * them hang. Break undoes the joint in the middle of the line. The line renderer follows the links.
 */
using UnityEngine;

public class PhysicLine : MonoBehaviour
{
    public Rigidbody2D pinPoint1;
    public Rigidbody2D pinPoint2;
    public PhysicLineSegment[] segments;
    public Joint2D SnapLine2;
    public bool startFolded;
    public Material material;
    public LineRenderer lineRenderer;
    public SFX_Object SFX_Break;
    public float breakJumpForce = 5f;
    [HideInInspector] public bool isBroken;

    void Start()
    {
        if (material)
            SetMaterial(material);
        if (startFolded)
        {
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i].rb.isKinematic = true;
                segments[i].rb.velocity = Vector2.zero;
                segments[i].rb.position = pinPoint1.position;
            }
        }
    }

    public void Unfold()
    {
        startFolded = false;
        for (int i = 0; i < segments.Length; i++)
            segments[i].rb.isKinematic = false;
    }

    public void Break(bool rb_jump = true, bool silent = false)
    {
        if (isBroken || segments.Length == 0)
            return;
        isBroken = true;
        PhysicLineSegment middle = segments[segments.Length / 2];
        if (middle.joint)
            middle.joint.enabled = false;
        if (rb_jump)
        {
            for (int i = 0; i < segments.Length; i++)
                segments[i].rb.AddForce(Vector2.up * breakJumpForce, ForceMode2D.Impulse);
        }
        if (!silent && SFX_Break)
            GameManager.SoundSystem.PlayW_SFX(SFX_Break, middle.rb.position);
    }

    public void SetMaterial(Material material)
    {
        this.material = material;
        if (lineRenderer)
            lineRenderer.sharedMaterial = material;
    }

    void LateUpdate()
    {
        if (!lineRenderer)
            return;
        bool toPin2 = SnapLine2 && SnapLine2.enabled && pinPoint2;
        lineRenderer.positionCount = segments.Length + (toPin2 ? 2 : 1);
        lineRenderer.SetPosition(0, pinPoint1.position);
        for (int i = 0; i < segments.Length; i++)
            lineRenderer.SetPosition(i + 1, segments[i].rb.position);
        if (toPin2)
            lineRenderer.SetPosition(segments.Length + 1, pinPoint2.position);
    }
}
