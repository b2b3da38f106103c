/*
 * Spins a flower when it is kicked and, while it spins, blows the NPCs in a trigger upward. Spin
 * turns on the wind collider, the particles and the component. Update eases the rotation until
 * duration elapses and then disables all three, while FixedUpdate pushes each NPC in npcInTrigger
 * toward an upward speed of WindForce.
 */
using UnityEngine;

public class HeliFlower : MonoBehaviour
{
    [Header("Behavior : ")]
    public Collider2D windCollider;
    public Transform flowerTransform;

    [Header("General Settings : ")]
    public bool isSpinning;
    public float rotationSpeed = 50;
    public float duration;
    float rotationCurrentTime;
    float rotationOnStart;

    [Header("Wind Movement : ")]
    public float WindForce = 15;

    [Header("Modules : ")]
    public KickModule km;
    public NPCInTrigger npcInTrigger;

    [Header("Particles : ")]
    public ParticleSystem particles;


    void Start()
    {
        km.Event_Kicked += Spin;
        // Starting the timer at duration makes Update disable the flower on its first run, so it
        // stays idle until kicked.
        rotationCurrentTime = duration;
    }

    void Spin(NPC npc, Vector2 position, Vector2 direction)
    {
        isSpinning = true;
        rotationCurrentTime = 0;
        rotationOnStart = flowerTransform.localEulerAngles.y;
        currentRotation = flowerTransform.localEulerAngles;
        windCollider.enabled = true;
        enabled = true;
        for (int i = 0; i < npcInTrigger.NPCs.Count; i++)
            npcInTrigger.NPCs[i].MoveStart_Fall(NPC.movementEnum.None);
        particles.Play();
    }

    Vector3 currentRotation;
    void Update()
    {
        if (rotationCurrentTime >= duration)
            Disable();
        // Eases through duration × 720 degrees about y; with duration 2 that is four full turns.
        currentRotation.y = Mathf.Lerp(rotationOnStart, rotationOnStart + duration *360* 2, EasingFunction.EaseOutSine(0f, 1, rotationCurrentTime / duration));
        flowerTransform.localEulerAngles = currentRotation;
        rotationCurrentTime += Time.deltaTime;
    }

    void FixedUpdate()
    {
        for (int i = 0; i < npcInTrigger.NPCs.Count; i++)
        {
            // Walking NPCs are switched to falling so the upward force can lift them.
            if(npcInTrigger.NPCs[i].state_Movement == NPC.movementEnum.Walk)
                npcInTrigger.NPCs[i].MoveStart_Fall(NPC.movementEnum.Walk);
            // The push is WindForce minus the upward speed: with WindForce 15 and a speed of 5 the
            // push is 10. NPCs already rising faster than 15 are left alone.
            if (npcInTrigger.NPCs[i].bodyRb.velocity.y > WindForce)
                continue;
            npcInTrigger.NPCs[i].bodyRb.AddForce(Vector2.up * (WindForce - npcInTrigger.NPCs[i].bodyRb.velocity.y));
        }
    }

    void Disable()
    {
        windCollider.enabled = false;
        particles.Stop();
        enabled = false;
    }
}
