/*
 * Keeps a worm platform's rigidbody bobbing around targetPosition, drives two faces and two shake
 * juicers in unison, and jitters the two worm transforms around their starting local positions
 * with Perlin noise. onIt follows the SpecialPlatform's step-on and step-off events. Start must
 * run before Update, since it captures the positions the noise is applied around.
 */
using UnityEngine;

public class Lake_Boss_Worms : MonoBehaviour 
{
    //================================================================================
    // Kicking
    //================================================================================

    public Rigidbody2D rb;
    public Rigidbody2D platformRb;
    public Vector2 targetPosition;
    /// <summary>
    /// A random phase for each instance, so several worms never bob or jitter in sync.
    /// </summary>
    private float randomOffset;
    public float sinOffset = 0.5f;
    public float sinSpeed = 1f;

    public Transform waterTarget;





    //================================================================================
    // Faces & Juicing
    //================================================================================

    public NewFace faceL;
    public NewFace faceR;
    public AutoJuicer autoJuicerL;
    public AutoJuicer autoJuicerR;
    public float localMove_speed = 15f;
    public float localMove_offset = 0.2f;
    public SpecialPlatform sp;
    public Transform wormTransformL;
    public Transform wormTransformR;
    public bool onIt;
    public bool verticalSin = true;

    private Vector3 wormL_localPos;
    private Vector3 wormR_localPos;
    private Vector3 wormL_startPos;
    private Vector3 wormR_startPos;


    private void pikuStepOn(Piku piku) {
        onIt = true;
    }

    private void pikuStepOff(Piku piku) {
        onIt = false;
    }






    //================================================================================
    // Updates
    //================================================================================

    private void Start()
    {
        randomOffset = Random.value;
        // Bobbing is centred on wherever the body starts.
        targetPosition = rb.position;

        if (sp) {
            sp.ActivationEvent += pikuStepOn;
            sp.DeactivationEvent += pikuStepOff;
        }

        wormL_localPos = wormL_startPos = wormTransformL.localPosition;
        wormR_localPos = wormR_startPos = wormTransformR.localPosition;
    }


    private void FixedUpdate() 
    {
        // With verticalSin off, this method never touches rb, so a velocity set elsewhere, such as
        // the upward push in Lake_WormsBeforeBoss, is kept. With it on, that velocity is
        // overwritten at the next physics step.
        if (!verticalSin) {
            return;
        }

        Vector2 target = targetPosition;
        target.y += Mathf.Sin(Time.time*sinSpeed + randomOffset*30f)*sinOffset;
        // Dividing the offset by the fixed step gives the velocity that lands the body exactly on
        // the sine target at the next physics step. For example, 0.02 units off at a 0.02 s step
        // gives 1 unit/s.
        rb.velocity = (target - rb.position) * (1f / Time.fixedDeltaTime);
    }


    public void Act(expressionEnum expression)
    {
        faceL.Act(expression, false);
        faceR.Act(expression, false);
    }


    public void LookAt(Transform target)
    {
        faceL.LookIntense(target);
        faceR.LookIntense(target);
    }


    public void StopLook()
    {
        faceL.StopLookingEntirely();
        faceR.StopLookingEntirely();
    }


    public void BeginShake()
    {
        autoJuicerL.Launch_ConstantShake(0.075f, 0.075f);
        autoJuicerR.Launch_ConstantShake(0.075f, 0.075f);
    }


    public void StopShake()
    {
        autoJuicerL.Kill_ConstantShake();
        autoJuicerR.Kill_ConstantShake();
    }


    private void Update()
    {
        // Perlin output of about 0 to 1 is shifted and doubled to about -1 to 1, so with
        // localMove_offset 0.2 each worm strays up to 0.2 units on each axis.
        wormL_localPos.x = wormL_startPos.x + (Mathf.PerlinNoise(Time.time * localMove_speed + (randomOffset * 15f), 0f) - 0.5f) * 2f * localMove_offset;
        wormL_localPos.y = wormL_startPos.y + (Mathf.PerlinNoise(0f, Time.time * localMove_speed + (randomOffset * 15f)) - 0.5f) * 2f * localMove_offset;
        wormTransformL.localPosition = wormL_localPos;

        // Negated time makes the right worm sample a different stretch of noise from the left one.
        wormR_localPos.x = wormR_startPos.x + (Mathf.PerlinNoise(-Time.time * localMove_speed + (randomOffset * 15f), 0f) - 0.5f) * 2f * localMove_offset;
        wormR_localPos.y = wormR_startPos.y + (Mathf.PerlinNoise(0f, -Time.time * localMove_speed + (randomOffset * 15f)) - 0.5f) * 2f * localMove_offset;
        wormTransformR.localPosition = wormR_localPos;
    }
}
