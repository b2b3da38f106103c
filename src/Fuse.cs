/*
 * Burns a fuse along the points of a LineRenderer. Start copies the line's positions into an array
 * and disables the component. Launch starts the particles and a looping sound, and enables Update.
 * Each frame the last live point moves toward the one before it, dragging every burnt point with
 * it, so the line shortens from its end. When only one point is left, End hides the line, clears
 * the particles, stops the sound and sets isDone. InstantEnd jumps straight to that finished
 * state.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Pikuniku;

public class Fuse : MonoBehaviour
{
    public float speed= 10;
    private float minDistance = 0.05f;

    public LineRenderer lineRenderer;

    public Transform transform_particles;
    public ParticleSystem particles;

    private Vector3[] points;

    private Vector3 particlesPosition;

    /// <summary>
    /// Number of points still part of the line. Points at or past currentLength - 1 all sit on the
    /// burning tip.
    /// </summary>
    private int currentLength;

    [ReadOnly] [Space]
    public bool isDone = false;

    public SFX_Object SFX_FuseLoop;
    private SoundSystem_SFXPlayer SP;

    private void Start()
    {
        SetupArray();
        this.enabled = false;
    }

    private void SetupArray()
    {
        points = new Vector3[lineRenderer.positionCount];
        lineRenderer.GetPositions(points);
    }

    /// <summary>
    /// Needs Start to have filled points, and needs at least two points. The burn begins at the
    /// last point, and the particles keep their own local z.
    /// </summary>
    [Button(ButtonSizes.Small)]
    public void Launch()
    {
        currentLength = points.Length;

        particles.Play();
        particlesPosition = points[points.Length - 1];
        particlesPosition.z = transform_particles.localPosition.z;

        this.enabled = true;
        SP = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_FuseLoop, transform_particles, 1);
    }

    private void Update()
    {
        UpdateFuse();
    }

    private void UpdateFuse()
    {
        // dist is measured before this frame's move, so a segment is dropped one frame after the
        // tip comes within minDistance (0.05) of the point before it. At speed 10 and 60 fps the
        // tip moves about 0.167 units per frame.
        float dist = Vector2.Distance(points[currentLength - 1], points[currentLength - 2]);
        Vector3 pos = Vector3.MoveTowards(points[currentLength - 1], points[currentLength - 2], Time.deltaTime * speed);
        // Writes the tip position into every point from the tip to the end, so burnt points
        // collapse onto the tip and the line draws nothing past it.
        for (int i = currentLength - 1; i < points.Length; i++)
        {
            points[i] = pos;
        }

        if (dist <= minDistance)            
            currentLength--;

        // With currentLength at 1, another Update would read points[-1], so End must disable the
        // component here.
        if (currentLength <= 1)
            End();

        pos.z = transform_particles.localPosition.z;
        transform_particles.localPosition = pos;

        lineRenderer.SetPositions(points);
    }

    private void End()
    {
        lineRenderer.enabled = false;
        particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        isDone = true;
        this.enabled = false;

        if (SP)
        {
            SP.Stop();
            SP = null;
        }
    }

    public void InstantEnd()
    {
        // The looping sound is stopped only while the fuse is still burning. Once End has run, SP
        // is already cleared.
        if(enabled)
            if (SP)
        {
            SP.Stop();
            SP = null;
        }

        lineRenderer.enabled = false;
        this.enabled = false;
        if (particles.isPlaying)
            particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        isDone = true;
    }
}
