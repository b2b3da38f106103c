/*
 * Animates a small bird through a state switch in Update. While visible it wanders: timers
 * randomly open its mouth, lower its head, and make two-step hops inside x limits or turn it
 * around. When pikuCollider enters its trigger it flies off diagonally until vd reports it not
 * visible, then hides its renderers and sleeps. A sleeping bird checks every 5 seconds and, once
 * vd_sleepSphere is not visible, resets to its home pose and wanders again.
 */
using UnityEngine;

public class PikuKart_Bird : MonoBehaviour
{
    public enum PikuKart_BirdStates
    {
        SLEEPING, WANDER, FLY_AWAY, REAPPEAR
    }

    public Collider pikuCollider;
    public VisibilityDetector vd;
    public VisibilityDetector vd_sleepSphere;

    [Space]
    public Transform mouth_up;
    public Transform mouth_down;
    public Transform head;
    public Transform wing;

    [Space]
    public Vector2 head_angle;
    public Vector2 mouthUp_angle;
    public Vector2 mouthDown_angle;
    public Vector2 wing_angle;


    [Space]
    public bool headDown;
    public bool mouthOpen;

    public AudioSource audioSource;
    public AudioClip ac_chirp;
    public AudioClip ac_wings;

    public Transform fullBodyTransform;
    public Vector2 limits;

    [Space]
    public float wander_mouthFrame = 0.5f;
    public float wander_headFrame = 0.3f;
    public float wander_moveFrame = 0.5f;

    [Range(0f, 1f)]
    public float wander_mouthProbability = 0.5f;
    [Range(0f, 1f)]
    public float wander_headProbability = 0.75f;
    [Range(0f, 1f)]
    public float wander_moveProbability = 0.85f;


    public PikuKart_BirdStates currentState = PikuKart_BirdStates.WANDER;
    float tick_mouth;
    float tick_head;
    float tick_move;

    public float fly_frame = 3f;
    float tick_fly;
    Vector2 direction_fly = Vector2.zero;
    float speed_fly = 12f;

    float sleepCheck = 5f;

    /// <summary>
    /// Facing sign, 1 or -1; it scales hop offsets and the flight angle and sets the sign of the
    /// body's x scale.
    /// </summary>
    int dir = 1;
    public float jumpPower = 0.5f;

    public MeshRenderer[] meshRenderers;

    bool wings_open;
    bool isMovingUp;

    /// <summary>
    /// Each angle pair holds the rest pose in x and the alternate pose in y, applied as a rotation
    /// about local z.
    /// </summary>
    public void SetHeadAngle(bool max)
    {
        head.localEulerAngles = Vector3.forward * (max ? head_angle.y : head_angle.x);
    }

    public void SetMouthAngle(bool max)
    {
        mouth_up.localEulerAngles = Vector3.forward * (max ? mouthUp_angle.y : mouthUp_angle.x);
        mouth_down.localEulerAngles = Vector3.forward * (max ? mouthDown_angle.y : mouthDown_angle.x);
    }
    public void SetWingAngle(bool open)
    {
        wing.localEulerAngles = Vector3.forward * (open ? wing_angle.y : wing_angle.x);
    }

    public void SetVisibility(bool shouldBeVisible)
    {
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].enabled = shouldBeVisible;
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (currentState != PikuKart_BirdStates.WANDER) return;
        if (other != pikuCollider) return;
        FlyAway();
    }

    void FlyAway()
    {
        if (headDown)
        {
            headDown = false;
            SetHeadAngle(false);
        }
        // Random.Range with ints picks 25 to 59 degrees, and multiplying by dir mirrors the angle
        // for a bird facing the other way.
        direction_fly = MathHelpers.AngleToDirection(dir * Random.Range(25, 60));
        speed_fly = 12f + Random.Range(-1f, 1f);
        currentState = PikuKart_BirdStates.FLY_AWAY;
    }

    void FlyUpdate(float time)
    {
        // Wings toggle once per fly_frame seconds, so with the default 3 a flap lasts 3 seconds
        // while the body moves every frame.
        if (tick_fly < time)
        {
            //flaps
            if (wings_open)
            {
                wings_open = false;
            }
            else
            {
                wings_open = true;
            }

            SetWingAngle(wings_open);
            tick_fly = time + fly_frame;
        }

        fullBodyTransform.Translate(direction_fly * speed_fly * Time.deltaTime, Space.World);

        if (!vd.isVisible)
        {
            GoToSleep();
        }
    }

    void GoToSleep()
    {
        SetVisibility(false);
        currentState = PikuKart_BirdStates.SLEEPING;
    }
    void UpdateSleep(float time)
    {
        if (sleepCheck > time) return;

        sleepCheck = time + 5f;
        if (vd_sleepSphere.isVisible)
        {
            return;
        }

        // Waking only happens while the sleep sphere is out of view, so the snap back to the local
        // origin and the pose reset go unseen.
        fullBodyTransform.localPosition = Vector3.zero;

        if (headDown)
        {
            headDown = false;
            SetHeadAngle(false);
        }

        if (wings_open)
        {
            wings_open = false;
            SetWingAngle(false);
        }

        isMovingUp = false;

        SetVisibility(true);

        currentState = PikuKart_BirdStates.WANDER;
    }

    void Update()
    {
        switch(currentState)
        {
            // WANDER and REAPPEAR both fall to this default branch.
            default:
                WanderUpdate(Time.time);
                break;
            case PikuKart_BirdStates.FLY_AWAY:
                FlyUpdate(Time.time);
                break;
            case PikuKart_BirdStates.SLEEPING:
                UpdateSleep(Time.time);
                break;
        }
    }

    void WanderUpdate(float time)
    {
        // Wandering freezes entirely while vd is not visible.
        if (!vd.isVisible) return;

        // An open mouth always closes on the next tick; a closed one opens only when Random.value
        // exceeds wander_mouthProbability, so 0.5 gives a 50% chance, and the head below with 0.75
        // gets a 25% chance.
        if (tick_mouth < time)
        {
            //mouthChange
            if (mouthOpen)
            {
                mouthOpen = false;
            }
            else if (Random.value > wander_mouthProbability)
            {
                mouthOpen = true;
            }

            SetMouthAngle(mouthOpen);

            tick_mouth = time + wander_mouthFrame;
        }

        if (tick_head < time)
        {
            if (headDown)
            {
                headDown = false;
            }
            else if (Random.value > wander_headProbability)
            {
                headDown = true;
            }
            SetHeadAngle(headDown);
            tick_head = time + wander_headFrame;
        }

        if (tick_move < time)
        {
            // A tick that does not hop gets a 10% chance to turn around instead.
            if (!CheckForMove())
            {
                CheckForOrientation();
            }
            tick_move = time + wander_moveFrame;
        }
    }

    bool CheckForOrientation()
    {
        if (Random.value > 0.9f)
        {
            dir = -dir;
            SetBodyDirection(dir);
            return true;
        }
        return false;
    }
    bool CheckForMove()
    {
        // Second half of a hop: move another jumpPower forward and land at y 0.
        if (isMovingUp)
        {
            Vector2 pos1 = fullBodyTransform.localPosition;
            pos1.y = 0;
            pos1.x += dir * jumpPower;
            fullBodyTransform.localPosition = pos1;
            isMovingUp = false;
            return true;
        }

        // A hop starts only when Random.value reaches wander_moveProbability, so the default 0.85
        // starts one on 15% of ticks.
        if (Random.value < wander_moveProbability) return false;

        float destination = fullBodyTransform.localPosition.x;
        // The limit test uses the landing point after both half-steps: x 1, dir 1, jumpPower 0.5
        // and limits (-2, 2) give 2, which is allowed, so the body goes to (1.5, 0.5) now and (2,
        // 0) next tick.
        destination += (2 * dir * jumpPower);

        if (destination > limits.y || destination < limits.x) return false;

        Vector2 pos = fullBodyTransform.localPosition;
        pos.x += dir * jumpPower;
        pos.y = jumpPower;
        fullBodyTransform.localPosition = pos;
        isMovingUp = true;
        return true;
    }
    void SetBodyDirection(int newDirection)
    {
        // Keeps the scale magnitude and only sets its sign, mirroring the whole body.
        fullBodyTransform.localScale = new Vector3(Mathf.Abs(fullBodyTransform.localScale.x)* newDirection,fullBodyTransform.localScale.y,fullBodyTransform.localScale.z);
    }



    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(fullBodyTransform.position+ fullBodyTransform.right*limits.y, fullBodyTransform.position+ fullBodyTransform.right * limits.x);
    }
}
