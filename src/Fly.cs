/*
 * Animates a fly each frame while it is visible: the visibility detector toggles `enabled`, so
 * Update runs only on screen. Both wings flap in mirror between wingMin and wingMax. The body
 * wrapper bobs on independent sine waves in x and y, scaled by a smoothed multiplier. Wink swaps
 * the left eye's mesh and plays particles until winkTimer is done.
 */
using UnityEngine;

public class Fly : MonoBehaviour {
    
    // references to assign
    public Transform selfTransform;
    public Transform bodyWrapper;
    public VisibilityDetector visibilityDetector;
    
    public Transform wingL;
    public Transform wingR;
    public MeshFilter eyeL;
    public MeshFilter eyeR;
    
    [ReadOnly]    public bool isWinking;
    [Space]    public Mesh winkMesh;
    public Mesh normalMesh;
    public ParticleSystem winkParticle;

    
    // parameters, value I think is good
    [Space]
    public float maxWanderOffsetX;
    public float maxWanderOffsetY;
    float currentWanderOffsetX;
    float currentWanderOffsetY;
    public float wanderSpeedX;
    public float wanderSpeedY;
    
    bool isGoingToDisappear;

    float wingAngle = 15f;
    public float wingSpeed = 20f;
    public float wingMin = 15f;
    public float wingMax = 55f;
    Timer winkTimer;
    public float winkDuration = 0.5f;

    /// <summary>
    /// Base local position that the wander offset is added to; nothing here changes it from zero.
    /// </summary>
    [Space] Vector3 PosWithoutWander = Vector3.zero;
    
    [Range(0.0f, 1.0f)]
    public float wanderMultiplier = 1F;
    
    /// <summary>
    /// Eases toward wanderMultiplier, so changing the inspector value fades the wander in or out
    /// instead of snapping.
    /// </summary>
    float smoothedWanderMultiplier = 1F;

    
    
    private void Start() {
        visibilityDetector.Event_OnVisibilityChange += OnVisibilityChanged;
    }

    void OnVisibilityChanged(bool isVisible) {
        if (isVisible)
            ToVisible();
        else
            ToInvisible();
    }

    private void OnDestroy() {
        visibilityDetector.Event_OnVisibilityChange -= OnVisibilityChanged;
    }

    
    
    [ExposeInEditor(RuntimeOnly = true)]
    void Wink() {
        // Only the left eye changes mesh.
        isWinking = true;
        eyeL.sharedMesh = winkMesh;
        winkTimer.duration = winkDuration;
        winkTimer.Start();
        winkParticle.Play();
        
    }
    void UnWink() {
        eyeL.sharedMesh = normalMesh;
        isWinking = false;
    }
    
    
    
    void Update() {
        // PingPong runs over the range 0..(max-min) and min is then added. With speed 20, min 15
        // and max 55, the angle sweeps 15 to 55 in 2 seconds and back.
        wingAngle = Mathf.PingPong(Time.time * wingSpeed, wingMax - wingMin) + wingMin;
        
        wingL.localEulerAngles = Vector3.forward * wingAngle;
        wingR.localEulerAngles = Vector3.forward * -wingAngle;
        
        // Checked only in Update, so a wink that ends off screen reverts when the fly becomes
        // visible again.
        if (isWinking && winkTimer.IsDone())
            UnWink();

        Move();
    }

    void Move() {
        bodyWrapper.localPosition = PosWithoutWander + (wanderAdd());
    }

    public Vector3 wanderAdd() {
        // The factor deltaTime*10 closes about a sixth of the gap per frame at 60 fps.
        smoothedWanderMultiplier = Mathf.Lerp(smoothedWanderMultiplier, wanderMultiplier, Time.deltaTime * 10F);
        
        // Each axis swings within ±its max offset at its own speed, so unequal speeds trace a
        // looping path.
        currentWanderOffsetY = Mathf.Sin(Time.time * wanderSpeedY) * maxWanderOffsetY;
        currentWanderOffsetX = Mathf.Sin(Time.time * wanderSpeedX) * maxWanderOffsetX;

        Vector3 wanderVector = (Vector3.up * currentWanderOffsetY + Vector3.right * currentWanderOffsetX);
        
        return wanderVector * smoothedWanderMultiplier;
    }


    void ToVisible() {
        enabled = true;
    }

    void ToInvisible() {
        enabled = false;
    }


}
