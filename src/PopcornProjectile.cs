/*
 * Moves a pooled popcorn kernel along x at velocityX, leftward by default, in bouncing arcs. It
 * pops on its first landing and hits the PedalBoat target once on contact. Launch resets it for
 * reuse. Disable hides it and marks it available once it has passed left of the target and gone
 * off screen.
 */
using UnityEngine;

public class PopcornProjectile : MonoBehaviour
{
    public Rigidbody2D rb;

    public AutoJuicer autoJuicer;

    public bool isAvailable = true;

    public float velocityX=-5f;
    Vector2 startPos;

    public MeshRenderer meshRenderer;

    public float maxHeight=3f;
    public float jumpSpeed=5f;

    float currentTime;
    bool hasBeenSeen;

    public Collider2D collido;

    int sign = -1;
    public MeshFilter meshFilter;

    public Mesh mesh_corn;
    public Mesh[] mesh_popcorn;
    bool hasPopped;

    public ParticleSystem particles_pop;
    public PedalBoat target;

    public SFX_Object SFX_Bounce;
    public RumbleAsset rumble_OnHit;

    void Update()
    {
        if (!hasBeenSeen)
        {
            if (rb.position.x < target.rb.position.x)
            {
                hasBeenSeen = true;
            }
        }
        else if(!meshRenderer.isVisible)
        {
            Disable();
        }
    }

    void FixedUpdate()
    {
        Vector2 finalPos = rb.position;
        if (currentTime < 1)
        {
            // Extra speed that fades over the first second of currentTime, added on top of the
            // constant velocityX.
            finalPos.x += velocityX * (1 - currentTime) * Time.fixedDeltaTime;
        }
        finalPos.x += velocityX * Time.fixedDeltaTime;

        float yPos = Mathf.Sin(currentTime * jumpSpeed);
        // A sign change of the sine marks a landing, which plays the bounce sound; taking the
        // absolute value afterward turns the wave into repeated hops.
        if(Mathf.RoundToInt(Mathf.Sign(yPos))!= sign)
        {
            sign = Mathf.RoundToInt(Mathf.Sign(yPos));
            GameManager.SoundSystem.PlayW_SFX(SFX_Bounce, rb.position);
        }
        yPos = Mathf.Abs(yPos);

        // currentTime times jumpSpeed reaching π is the first landing after launch.
        if(!hasPopped && (currentTime*jumpSpeed) >= Mathf.PI)
        {
            Pop();
        }

        finalPos.y = startPos.y + yPos * maxHeight;



        // The position is reached through a velocity over one fixed step rather than set directly,
        // so the body still moves through physics.
        rb.velocity = (finalPos - rb.position) * (1f/Time.fixedDeltaTime);
        currentTime += Time.fixedDeltaTime;

        if(!target.isHit && rb.IsTouching(target.targetCollider))
        {
            target.OnHit();
            GameManager.SoundSystem.PlayW_SFX(SFX_Bounce, rb.position);
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_OnHit,0.15f);

        }
    }

    public void Launch(Vector3 position)
    {
        startPos.x = position.x;
        rb.transform.position = position;
        startPos.y = position.y-3f;

        meshRenderer.enabled = true;
        collido.enabled = true;
        rb.rotation = Random.Range(0, 360);
        rb.angularVelocity = 180;

        // Starting at (π/2)/jumpSpeed puts the sine at 1, so the first height is startPos.y +
        // maxHeight; with the default 3 that equals the launch y.
        currentTime = (Mathf.PI/2)/jumpSpeed;
        hasBeenSeen = false;
        isAvailable = false;
        hasPopped = false;
        sign = -1;
        enabled = true;
    }

    public void Disable()
    {
        meshRenderer.enabled = false;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        collido.enabled = false;
        enabled = false;
        isAvailable = true;
        meshFilter.sharedMesh = mesh_corn;
    }

    void Pop()
    {
        meshFilter.sharedMesh = mesh_popcorn[Random.Range(0, mesh_popcorn.Length)];
        autoJuicer.Launch_Wiggle(0.3f, 0.3f, 1, 0.5f, AutoJuicer.EasingTypes.LINEAR);
        particles_pop.Play();
        hasPopped = true;
    }

}
