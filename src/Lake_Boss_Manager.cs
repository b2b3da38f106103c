/*
 * Runs a lake boss fight as one long coroutine. Two worm dialogues play first. Then, in each
 * round, a robot aims a dashed line at worm platforms and attacks the chosen one with waterballs
 * or a water jet, lowering the water level attack by attack. Between rounds the robot sinks into
 * the lake, the worms line up as stairs and Piku is pulled into a straw, which cracks the robot.
 * The shared flag isDead can be set by a waterball hit, by the jet or by a trigger entry; the
 * coroutine polls it to branch to a retry-or-quit screen, while three completed rounds lead to a
 * finale that ends in a scene change.
 */
using Rewired;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Scene component that holds every reference the fight uses; Launch starts it, and it relies on
/// Start having cached mat_red and hooked the worm mouths.
/// </summary>
public class Lake_Boss_Manager : MonoBehaviour {

    /// <summary>
    /// Player character that the coroutine freezes, moves, teleports and hands control back to.
    /// </summary>
    public Piku piku;

    /// <summary>
    /// Indexed in step with pos_wormsNormal and pos_wormsStairs, so all three arrays need the same
    /// length; GetNextTarget needs at least two entries to return.
    /// </summary>
    public Lake_Boss_Worms[] worms;

    public SceneSO scene_success;

    [Space]
    [Header("Audio")]
    public SFX_Object SFX_SingleShot;
    public SFX_Object SFX_WaterJet;
    public SFX_Object SFX_Explosion;
    public SFX_Object SFX_SuckUpPiku;
    public SFX_Object SFX_FinalExplosion;
    public SFX_Object SFX_Straw;
    public SFX_Object SFX_OnPickup;
    public LoopingAudioSource las_endRobot;

    public RumbleAsset rumble_smallExplosion;
    public RumbleAsset rumble_bigExplosion;
    public RumbleAsset rumble_oneShot;
    public RumbleAsset rumble_longShot;

    public LineRenderer lr_dashed;

    public LineRenderer lr_water;

    public Transform transform_dashedLine;
    public Transform transform_waterLine;
    public ParticleSystem particles_waterdrops;

    /// <summary>
    /// Per-renderer copy of the red panel material, created in Start, whose alpha the swell and
    /// explosion sequences animate.
    /// </summary>
    Material mat_red;

    public MeshRenderer meshRenderer_redPanel;
    /// <summary>
    /// Alpha starts at 0; the coroutine changes this copy and writes it back into mat_red every
    /// time.
    /// </summary>
    Color color_redPanel = new Color(1f, 0f, 0f, 0);
    [Space]
    public int targetAttempts = 5;
    /// <summary>
    /// Length in seconds of each aim phase. It shrinks by 10% after each round, so 0.25 becomes
    /// 0.225 and then 0.2025.
    /// </summary>
    public float targetAttempt_Duration = 0.25f;

    /// <summary>
    /// Seconds the water jet stays on; it also shrinks by 10% after each round.
    /// </summary>
    public float waterStay_duration = 5f;

    public float projectilesVelocity = 15f;

    /// <summary>
    /// Set by CollisionWithWaterball, by the jet hit and by OnTriggerEnter2D; once true, the
    /// coroutine leaves the fight loop at its next check and shows the game over screen.
    /// </summary>
    [ReadOnly] public bool isDead;

    [Space]
    public Lake_Boss_Waterball[] waterballs;
    /// <summary>
    /// Counts calls to CollisionWithWaterball.
    /// </summary>
    int collisionWithWaterball;

    int pikuCurrentPlatform;

    public Collider2D waterSpray_collider;

    public Lake_Boss_WaterLevel waterLevel;

    [Header("GameOver screen")]
    public GameObject gameover_wrapper;
    public Image background;
    public RectTransform rectTransform_gameOver;
    public GameObject gameover_wrapper_inputs;
    public SFX_Object SFX_UI_Confirm;
    public SFX_Object SFX_UI_Back;
    public SceneSO scene_gameover;

    /// <summary>
    /// Dialogue keys played at the start of the fight and before the first refill.
    /// </summary>
    static readonly dialogueSegment dial_bossStart = new dialogueSegment("boss_start", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_bossRefill = new dialogueSegment("boss_refill", dialogueType.SceneSpecific);
    static readonly dialogueSegment dial_bossStart2 = new dialogueSegment("boss_start2", dialogueType.SceneSpecific);

    public Lake_Boss_GiantRobot robot;

    public Transform pos_straw_suckPoint;
    public Lake_Boss_Straw straw;
    public ParticleSystem particles_straw;

    public Transform robot_cover;
    public ParticleSystem particles_explosion;

    public MeshRenderer[] cracks;

    /// <summary>
    /// Completed rounds. It adds to the per-round attack count (3, 4, 5), picks the crack to
    /// reveal, and ends the fight when it reaches 3, so cracks needs three entries.
    /// </summary>
    int bossProgression = 0;
    
    public dialogueModule dm_worm1;
    public dialogueModule dm_worm2;


    public Rigidbody2D rb_mayorRobot;
    public Villager mayor;
    public ParticleSystem particles_robotPieces;
    public MountainVillage_GiantRobotHelix helix;

    [Header("Positions")]
    public Transform pos_mayorRobot_Start;
    public Transform pos_mayorRobot_Onlake;
    public Transform pos_mayorRobot_Onlake2;
    public Transform pos_mayorRobot_end;
    public Transform pos_strawNorm;
    public Transform pos_robotNorm;
    public Transform pos_inLake;
    static readonly dialogueSegment dial_final1 = new dialogueSegment("boss_final1", dialogueType.SceneSpecific);

    /// <summary>
    /// Per-worm positions: normal spots during attacks, stair spots while Piku climbs to the straw.
    /// </summary>
    public Transform[] pos_wormsNormal;
    public Transform[] pos_wormsStairs;

    /// <summary>
    /// Camera bounds swapped in and out with ForceRegister and ForceUnregister as the shot changes
    /// between phases.
    /// </summary>
    [Header("CamBounds")]
    public CamBounds camBounds_robotShoot;
    public CamBounds camBounds_final;
    public CamBounds camBounds_robot;

    public Transform claw_posUp;
    public Transform claw_left;
    public Transform claw_right;
    public Transform claw;
    /// <summary>
    /// Claw hangs 6 units above Piku; each half of the claw swings between +30 and -30.75 degrees,
    /// with the left half mirrored.
    /// </summary>
    float clawOffset = 6f;
    float clawAngle_open = 30;
    float clawAngle_closed = -30.75f;

    /// <summary>
    /// Called when a waterball hits Piku. It stops movement and behaviour, makes the body kinematic
    /// so gravity no longer acts, and gives it the ball's velocity, so Piku drifts off in the
    /// direction the ball was travelling.
    /// </summary>
    internal void CollisionWithWaterball(Lake_Boss_Waterball waterball) {
        collisionWithWaterball++;
        piku.MoveStart_Fall(NPC.movementEnum.None);
        piku.CustomBehavior(null);
        piku.behaviourState = NPC.behaviourEnum.None;
        piku.bodyRb.isKinematic = true;
        piku.Act(expressionEnum.surprised, 0, true);
        piku.bodyRb.velocity = waterball.rb.velocity;
        isDead = true;
    }

    /// <summary>
    /// Reading .material makes a renderer-specific copy; storing it back as sharedMaterial keeps
    /// later color changes on that copy. The camera snaps to the shooting bounds at once.
    /// </summary>
    void Start() {
        mat_red = meshRenderer_redPanel.material;
        meshRenderer_redPanel.sharedMaterial = mat_red;
        mat_red.color = color_redPanel;
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_robotShoot);

        // Dialogue module 1 drives the mouth of worms[2] and module 2 drives the mouth of
        // worms[1], babbling during speech and closing at its end.
        dm_worm1.Event_SpeechStart += Worm1_StartSpeaking;
        dm_worm1.Event_SpeechEnd += Worm1_StopSpeaking;
        dm_worm2.Event_SpeechStart += Worm2_StartSpeaking;
        dm_worm2.Event_SpeechEnd += Worm2_StopSpeaking;
    }

    void Worm1_StartSpeaking() {
        worms[2].faceR.mouth.Babble();
    }

    void Worm1_StopSpeaking() {
        worms[2].faceR.mouth.Close();
    }

    void Worm2_StartSpeaking() {
        worms[1].faceR.mouth.Babble();
    }

    void Worm2_StopSpeaking() {
        worms[1].faceR.mouth.Close();
    }

    /// <summary>
    /// Entry point that starts the whole fight coroutine.
    /// </summary>
    public void Launch() {
        StartCoroutine(_Launch());
    }

    /// <summary>
    /// Flow: two dialogues, then rounds of attacks and straw refills until Piku dies or three
    /// rounds pass, then either the game over screen or the finale.
    /// </summary>
    IEnumerator _Launch() {
        DialogueManager.S.LaunchDialogue(dial_bossStart, dm_worm1, piku);
        
        // Each dialogue blocks the fight until DialogueManager reports it has finished.
        while(DialogueManager.S.isPlaying) {
            yield return null;
        }

        DialogueManager.S.LaunchDialogue(dial_bossStart2, dm_worm2, piku);

        while (DialogueManager.S.isPlaying) {
            yield return null;
        }

        yield return Yields.WaitForASemiSec;

        bool isDone = false;
        bool refillDialogue = false;

        int lastTarget;

        while (!isDone) {

            // Round 0 has 3 attacks, round 1 has 4 and round 2 has 5.
            int attackCount = 3 + bossProgression;

            for (int attacks = 0; attacks < attackCount; attacks++) {
                if (isDone) {
                    break;
                }

                // First aim target is any worm, chosen at random.
                lastTarget = Random.Range(0, worms.Length);

                transform_dashedLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);

                // The dashed line grows from length 0 to 50 along its local up over one aim phase,
                // then snaps to the full 50.
                lr_dashed.widthMultiplier = 0.5f;
                lr_dashed.SetPosition(1, Vector3.zero);
                lr_dashed.enabled = true;
                for (float i = 0; i < targetAttempt_Duration; i += Time.deltaTime) {
                    lr_dashed.SetPosition(1, Vector3.up * Mathf.Lerp(0, 50f, i / targetAttempt_Duration));

                    yield return null;
                }
                lr_dashed.SetPosition(1, Vector3.up * 50f);

                // Retargets up to targetAttempts times, always to a worm other than the current
                // one, easing the rotation with a cubic ease-out. The loop stops early when the
                // aimed worm reports onIt, so that worm becomes the target.
                for (int i = 0; i < targetAttempts; i++) {
                    lastTarget = GetNextTarget(lastTarget);
                    Quaternion rotOnStart = transform_dashedLine.rotation;
                    for (float a = 0; a < targetAttempt_Duration; a += Time.deltaTime) {
                        transform_dashedLine.rotation = Quaternion.Lerp(rotOnStart, GetAngle(transform_dashedLine, worms[lastTarget].waterTarget), EasingFunction.EaseOutCubic(0, 1, a / targetAttempt_Duration));

                        yield return null;

                    }
                    transform_dashedLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);
                    if (worms[lastTarget].onIt) {
                        break;
                    }

                    yield return null;
                }

                // Holds the final aim for one more phase so the target can be read before the line
                // fades.
                float disappearTime = Time.time + targetAttempt_Duration;
                while (Time.time < disappearTime) {
                    yield return null;
                }

                // The line keeps tracking the target while its width shrinks from 0.5 to 0.
                for(float a = 0; a < targetAttempt_Duration; a += Time.deltaTime) {
                    transform_dashedLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);
                    lr_dashed.widthMultiplier = Mathf.Lerp(0.5f, 0, a / targetAttempt_Duration);
                    yield return null;
                }
                lr_dashed.widthMultiplier = 0;
                lr_dashed.SetPosition(1, Vector3.zero);
                lr_dashed.enabled = false;

                // Water fractions for this attack. With 3 attacks and attacks = 1, the level goes
                // from 1 - 1/3 ≈ 0.667 to 1 - 2/3 ≈ 0.333, and the last attack reaches 0.
                float water_beforeAttack = 1 - ((float)attacks / (float)attackCount);
                float water_afterAttack = 1 - ((float)(attacks + 1) / (float)attackCount);

                // The integer overload of Random.Range excludes its upper bound, so this picks 0
                // (jet) or 1 (waterballs).
                int attackType = Random.Range(0, 2);


                // Waterball attack: each ball in turn is placed at the robot's muzzle and fired at
                // the current target with speed projectilesVelocity. Between shots the aim moves
                // to a different worm.
                if (attackType == 1) {
                    yield return Yields.WaitForASemiSec;
                    for (int i = 0; i < waterballs.Length; i++) {
                        if (isDead) {
                            break;
                        }

                        waterballs[i].rb.position = robot.projectilesOrigin.position;
                        waterballs[i].rb.velocity = (worms[lastTarget].waterTarget.position - robot.projectilesOrigin.position).normalized * projectilesVelocity;
                        waterballs[i].meshRenderer.enabled = true;
                        waterballs[i].meshTransform.rotation = GetAngle(robot.projectilesOrigin, worms[lastTarget].waterTarget);
                        waterballs[i].collido.enabled = true;
                        LevelSpecific.S.PikuCam.Shake(0.2f, 2f);

                        // Each shot lowers the water by an equal share of this attack's drop. With
                        // 3 balls going from 0.667 to 0.333, the targets are about 0.556, 0.444
                        // and 0.333, each reached over two aim phases.
                        waterLevel.SetLevel(Mathf.Lerp(water_beforeAttack, water_afterAttack, ((float)(i + 1) / (float)waterballs.Length)), targetAttempt_Duration * 2);

                        robot.Launch_ProjectileAnimation();
                        GameManager.SoundSystem.PlayW_SFX(SFX_SingleShot, robot.projectilesOrigin.position);
                        PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_oneShot, 0.1f);

                        // Waits two aim phases between shots, but stops waiting as soon as Piku
                        // dies.
                        float nextTime = Time.time + (targetAttempt_Duration * 2);
                        while (Time.time < nextTime && !isDead) {
                            yield return null;
                        }

                        // Re-aims between shots only; after the last ball, or after death, no new
                        // dashed line is drawn.
                        if (i < waterballs.Length - 1 && !isDead) {

                            transform_dashedLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);

                            lr_dashed.widthMultiplier = 0.5f;
                            lr_dashed.SetPosition(1, Vector3.zero);

                            lr_dashed.enabled = true;
                            for (float a = 0; a < targetAttempt_Duration; a += Time.deltaTime) {
                                lr_dashed.SetPosition(1, Vector3.up * Mathf.Lerp(0, 50f, a / targetAttempt_Duration));
                                yield return null;
                            }

                            lr_dashed.SetPosition(1, Vector3.up * 50f);

                            lastTarget = GetNextTarget(lastTarget);
                            Quaternion rotOnStart = transform_dashedLine.rotation;
                            for (float a = 0; a < targetAttempt_Duration; a += Time.deltaTime) {
                                transform_dashedLine.rotation = Quaternion.Lerp(rotOnStart, GetAngle(transform_dashedLine, worms[lastTarget].waterTarget), EasingFunction.EaseOutCubic(0, 1, a / targetAttempt_Duration));

                                yield return null;
                            }
                            transform_dashedLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);

                            float disappearTime2 = Time.time + targetAttempt_Duration;
                            while (Time.time < disappearTime2) {
                                yield return null;
                            }

                            // The fade between shots takes half an aim phase, which is quicker
                            // than the fade before the attack.
                            for(float a = 0; a < targetAttempt_Duration / 2f; a += Time.deltaTime) {
                                transform_dashedLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);
                                lr_dashed.widthMultiplier = Mathf.Lerp(0.5f, 0, a / (targetAttempt_Duration / 2f));
                                yield return null;
                            }
                            lr_dashed.widthMultiplier = 0;
                            lr_dashed.SetPosition(1, Vector3.zero);
                            lr_dashed.enabled = false;
                            yield return Yields.WaitFor0_1Sec;
                        }
                    }

                    // Waits until no camera renders any ball; a ball that never leaves the view
                    // keeps the coroutine waiting here.
                    for (int i = 0; i < waterballs.Length; i++) {
                        while (waterballs[i].meshRenderer.isVisible) {
                            yield return null;
                        }
                    }

                    // Parks every ball back at the muzzle, hidden and without collision, ready for
                    // the next waterball attack.
                    for (int i = 0; i < waterballs.Length; i++) {
                        waterballs[i].rb.velocity = Vector2.zero;
                        waterballs[i].rb.position = robot.projectilesOrigin.position;
                        waterballs[i].meshRenderer.enabled = false;
                        waterballs[i].collido.enabled = false;
                    }

                    if (isDead) {
                        isDone = true;
                    }
                }
                else if (attackType == 0) {
                    // Water jet attack: a beam stretches toward the target, shakes the targeted
                    // worm and stays for waterStay_duration unless it touches Piku.
                    bool wasTouched = false;

                    yield return Yields.WaitForASemiSec;
                    lr_water.widthMultiplier = 3.5f;
                    lr_water.SetPosition(1, Vector3.zero);

                    // The jet's direction is measured from transform_dashedLine's position, not
                    // from transform_waterLine's.
                    transform_waterLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);
                    lr_water.enabled = true;
                    particles_waterdrops.Play();
                    worms[lastTarget].BeginShake();
                    worms[lastTarget].Act(expressionEnum.surprised);
                    robot.Launch_Shake();
                    LevelSpecific.S.PikuCam.Shake(0.75f, 2f);

                    // Looping rumble that runs for the whole jet; it is stopped once the jet ends.
                    Pikuniku.Rumble.RumbleInstance RI_longShot = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_longShot);
                    GameManager.SoundSystem.PlayW_SFX(SFX_WaterJet, robot.projectilesOrigin.position);
                    // The beam grows to 50 units over 0.25 s in physics steps; its collider turns
                    // on only after it reaches full length.
                    for (float i = 0; i < 0.25f; i += Time.fixedDeltaTime) {
                        float length = Mathf.Lerp(0f, 50f, i / 0.25f);
                        lr_water.SetPosition(1, Vector3.up * length);
                        transform_waterLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);
                        yield return Yields.WaitForFixedUpdate;
                    }
                    waterSpray_collider.enabled = true;
                    lr_water.SetPosition(1, Vector3.up * 50f);

                    transform_waterLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);

                    // Water drops to this attack's end level over the same time the jet stays on.
                    float endTime = Time.time + waterStay_duration;
                    waterLevel.SetLevel(water_afterAttack, waterStay_duration);


                    // Checks each physics step whether the spray collider touches Piku's body
                    // collider, and keeps the jet aimed at the target meanwhile.
                    while (Time.time < endTime && !isDead) {
                        if (waterSpray_collider.IsTouching(piku.bodyCollider)) {
                            wasTouched = true;
                            break;
                        }

                        transform_waterLine.rotation = GetAngle(transform_dashedLine, worms[lastTarget].waterTarget);
                        yield return Yields.WaitForFixedUpdate;
                    }
                    RI_longShot.Stop();
                    waterSpray_collider.enabled = false;

                    // A hit freezes Piku the same way a waterball does, but launches it along the
                    // jet at 20 units/s. The coroutine then waits while PikuCam still reports
                    // Piku's bounds as visible.
                    if (wasTouched) {
                        piku.MoveStart_Fall(NPC.movementEnum.None);
                        piku.CustomBehavior(null);
                        piku.behaviourState = NPC.behaviourEnum.None;
                        piku.bodyRb.isKinematic = true;
                        piku.Act(expressionEnum.surprised, 0, true);
                        piku.bodyRb.velocity = transform_waterLine.up * 20;
                        isDead = true;

                        while (LevelSpecific.S.PikuCam.IsVisible(piku.BoundsWithLegs)) {
                            yield return null;
                        }
                    }

                    particles_waterdrops.Stop();
                    worms[lastTarget].StopShake();

                    // The beam width shrinks from 3.5 to 0 over 0.25 s before the renderer is
                    // turned off.
                    for (float i = 0; i < 0.25f; i += Time.fixedDeltaTime) {
                        lr_water.widthMultiplier = Mathf.Lerp(3.5f, 0, i / 0.25f);
                        yield return Yields.WaitForFixedUpdate;
                    }

                    worms[lastTarget].Act(expressionEnum.none);
                    lr_water.enabled = false;
                }

                yield return Yields.WaitForASemiSec;

                // Any death during this attack ends the attack loop at its next pass.
                if (isDead) {
                    isDone = true;
                }
                yield return null;
            }

            // After the attacks, death is checked again, before and after a half-second pause, so
            // the round does not move on to the straw.
            if (isDead) {
                isDone = true;
                break;
            }

            yield return Yields.WaitForASemiSec;

            if (isDead) {
                isDone = true;
                break;
            }



            // Over 1 s the robot speeds up to 15 units/s to the right and tilts to -15 degrees;
            // the coroutine then waits until robot.vd stops being visible.
            float flightLerp = 1;

            for(float v = 0; v < flightLerp; v += Time.fixedDeltaTime) {
                float lerpFactor = v / flightLerp;

                robot.rb.velocity = Vector2.right * (lerpFactor * 15);
                robot.rb.rotation = (lerpFactor * -15);

                yield return Yields.WaitForFixedUpdate;
            }

            while (robot.vd.isVisible) {
                yield return null;
            }

            // Once off screen, the robot is stopped, straightened and placed at pos_inLake, and
            // the straw particles start.
            particles_straw.Play();

            robot.rb.velocity = Vector2.zero;
            robot.rb.angularVelocity = 0;
            robot.rb.rotation = 0;
            robot.rb.position = pos_inLake.position;

            if (isDead) {
                isDone = true;
                break;
            }

            // Waits until Piku's movement state becomes Walk, or until it dies.
            bool isOnPlatform = false;
            while (!isOnPlatform && !isDead) {
                isOnPlatform = piku.state_Movement == NPC.movementEnum.Walk;
                yield return null;
            }

            if (isDead) {
                isDone = true;
                break;
            }

            // The refill dialogue plays only in the first round; refillDialogue keeps it from
            // repeating.
            if (!refillDialogue) {
                refillDialogue = true;
                DialogueManager.S.LaunchDialogue(dial_bossRefill, dm_worm2, piku);

                while (DialogueManager.S.isPlaying) {
                    yield return null;
                }
            }


            if (isDead) {
                isDone = true;
                break;
            }

            // Over 5 s the worms ease from their normal spots to their stair spots while the straw
            // moves with a looping sound. The shooting camera bounds are released here.
            float wormsMoveDuration = 5f;
            camBounds_robotShoot.ForceUnregister();

            SoundSystem_SFXPlayer SP_Straw = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Straw, straw.selfTransform);
            straw.shouldMove = true;
            straw.SetSize(1, 1f);
            
            for (float p = 0; p < wormsMoveDuration; p += Time.fixedDeltaTime) {
                float lerpFactor = p / wormsMoveDuration;

                for (int i = 0; i < worms.Length; i++) {
                    worms[i].targetPosition = Vector2.Lerp(pos_wormsNormal[i].position, pos_wormsStairs[i].position, EasingFunction.EaseInOutSine(0, 1, lerpFactor));
                }

                yield return Yields.WaitForFixedUpdate;
            }

            // The water refills to the full level over 2 s while the coroutine waits for Piku to
            // reach the suck point's x position.
            bool onPos = false;

            waterLevel.SetLevel(1f, 2f);

            while (!onPos) {

                if (isDead) {
                    isDone = true;
                    break;
                }

                if (piku.bodyTransform.position.x >= pos_straw_suckPoint.position.x) {
                    onPos = true;
                }

                yield return null;
            }


            // Death in the wait above breaks only that loop, so it is checked again here; the
            // straw's looping sound is stopped before leaving.
            if (isDead) {
                SP_Straw.Stop();
                isDone = true;
                break;
            }

            // Takes Piku's body out of physics and pulls it to the suck point over 1 s with a
            // quartic ease-in. LerpAngle turns it back to 0 degrees the short way round.
            piku.ForceRoll = true;
            piku.bodyRb.isKinematic = true;
            piku.CustomBehavior(null);
            piku.bodyRb.velocity = Vector2.zero;
            piku.bodyRb.angularVelocity = 0;
            float pikuRotOnStart = piku.bodyRb.rotation;
            Vector2 pikuPosOnStart = piku.bodyRb.position;
            float duration = 1f;
            for(float i = 0; i < duration; i += Time.fixedDeltaTime) {
                float lerpFactor = i / duration;
                
                piku.bodyRb.position = Vector2.Lerp(pikuPosOnStart, pos_straw_suckPoint.position, EasingFunction.EaseInQuart(0, 1, lerpFactor));
                piku.bodyRb.rotation = Mathf.LerpAngle(pikuRotOnStart, 0, EasingFunction.EaseInQuart(0, 1, lerpFactor));

                yield return Yields.WaitForFixedUpdate;
            }

            piku.bodyRb.position = pos_straw_suckPoint.position;
            piku.bodyRb.rotation = 0;
            GameManager.SoundSystem.PlayW_SFX(SFX_SuckUpPiku);
            piku.autoJuicer.Launch_ConstantShake(0.075f, 0.075f);
            piku.Act(expressionEnum.surprised, 0, false);
            SP_Straw.Stop();
            particles_straw.Stop();

            yield return Yields.WaitForThreeThirdSec;


            // The camera moves to the robot framing, and the straw shrinks away.
            camBounds_robot.ForceRegister();
            straw.shouldMove = false;
            straw.SetSize(0, 0.7f);

            meshRenderer_redPanel.enabled = true;

            yield return Yields.WaitFor2Secs;

            // For 2 s the robot cover swells from scale 1 to 1.14, the red panel fades in to alpha
            // 0.8, and the worms glide back from the stairs to their normal spots.
            robot.autoJuicer.Launch_ConstantShake(0.1f, 0.1f);
            float duration2 = 2;
            for (float i = 0; i < duration2; i += Time.deltaTime) {
                robot_cover.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.14f, i / duration2);
                
                color_redPanel.a = Mathf.Lerp(0, 0.8f, i / duration2);
                mat_red.color = color_redPanel;

                for (int w = 0; w < worms.Length; w++) {
                    worms[w].targetPosition = Vector2.Lerp(pos_wormsStairs[w].position, pos_wormsNormal[w].position, i / duration2);
                }

                yield return null;
            }

            // Snaps the worms exactly into place and clears any platform motion left from the
            // glide.
            for (int i = 0; i < worms.Length; i++) {
                worms[i].targetPosition = pos_wormsNormal[i].position;
                worms[i].platformRb.velocity = Vector2.zero;
                worms[i].platformRb.angularVelocity = 0f;
            }

            robot.autoJuicer.Kill_ConstantShake();
            helix.enabled = false;
            yield return Yields.WaitForThreeThirdSec;

            // Explosion: the panel hides, the cover returns to scale 1 and the red alpha goes back
            // to 0 for the next round.
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_smallExplosion, 0.1f);
            GameManager.SoundSystem.PlayW_SFX(SFX_Explosion);
            
            meshRenderer_redPanel.enabled = false;
            robot_cover.localScale = Vector3.one;
            color_redPanel.a = 0;
            particles_explosion.Play();
            mat_red.color = color_redPanel;

            robot.autoJuicer.Launch_Shake(1, 1f, 0.5f, AutoJuicer.EasingTypes.CUBIC_OUT);
            robot.autoJuicer.Launch_Rotation(Vector3.forward * 15, 1f, AutoJuicer.EasingTypes.ELASTIC_OUT);

            // The straw is knocked right and spun by turning its body dynamic; it is reset after
            // the robot returns.
            straw.rb.velocity = Vector2.right * 10;
            straw.rb.angularVelocity = -25;
            straw.rb.isKinematic = false;

            
            piku.Act(expressionEnum.none, 0, false);
            piku.autoJuicer.Kill_ConstantShake();

            // The crack index is the progression before the increment, so rounds 0, 1 and 2 reveal
            // cracks 0, 1 and 2. After the third, isDone is set while isDead stays false, which
            // leads to the finale.
            cracks[bossProgression].enabled = true;
            bossProgression++;
            if (bossProgression >= 3) {
                isDone = true;
                break;
            }

            // Piku lands on a random worm's target point and walks again with physics back on.
            piku.Teleport(worms[Random.Range(0, worms.Length)].waterTarget.position, true, true);
            piku.MoveStart_Walk(NPC.movementEnum.None);
            piku.bodyRb.isKinematic = false;
            piku.bodyRb.mass = 1;

            helix.enabled = true;
            yield return Yields.WaitForASec;
            yield return Yields.WaitForASemiSec;
            camBounds_robotShoot.ForceRegister();
            camBounds_robot.ForceUnregister();

            // Over 3 s the robot rises back from the lake to its normal position, with a sine
            // ease-out.
            for(float i = 0; i < 3; i += Time.fixedDeltaTime) {
                robot.rb.position = Vector2.Lerp(pos_inLake.position, pos_robotNorm.position, EasingFunction.EaseOutSine(0, 1, i / 3));

                yield return Yields.WaitForFixedUpdate;
            }
            robot.rb.position = pos_robotNorm.position;

            // The straw is put back in place as a kinematic body with no motion.
            straw.rb.isKinematic = true;
            straw.rb.angularVelocity = 0;
            straw.rb.velocity = Vector2.zero;
            straw.rb.rotation = 0;
            straw.rb.position = pos_strawNorm.position;

            piku.ForceRoll = false;
            piku.PlayerInput();
            // Each later round has quicker aiming and shorter jets.
            targetAttempt_Duration *= 0.9f;
            waterStay_duration *= 0.9f;

            yield return Yields.WaitForASec;
        }

        // Game over: the panel scale follows a Spring ease through LerpUnclamped, so it can
        // overshoot 1, and the background fades to alpha 0.8 over 1 s.
        if (isDead) {
            Color color_gameOverBG = background.color;
            color_gameOverBG.a = 0;
            background.color = color_gameOverBG;
            rectTransform_gameOver.localScale = Vector3.zero;
            gameover_wrapper_inputs.SetActive(false);

            gameover_wrapper.SetActive(true);

            for(float i = 0; i < 1; i += Time.deltaTime) {
                rectTransform_gameOver.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.Spring(0,1,i));
                color_gameOverBG.a = Mathf.Lerp(0, 0.8f, EasingFunction.EaseOutSine(0, 1, i));
                background.color = color_gameOverBG;
                yield return null;
            }

            rectTransform_gameOver.localScale = Vector3.one;

            yield return Yields.WaitForASec;
            gameover_wrapper_inputs.SetActive(true);

            // choice 0 means still waiting, 1 means retry and 2 means quit. Input is ignored while
            // the game is paused or a transition plays. Cancel is checked first, so it wins if
            // both buttons are pressed in the same frame.
            int choice = 0;
            while(choice == 0) {
                if(GameManager.isPausing || TransitionModule.S.isPlaying) {
                    yield return null;
                    continue;
                }

                if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown((int)RwdAction.cancel)) {
                    choice = 2;
                    GameManager.SoundSystem.PlayUI_SFX(SFX_UI_Back);
                }
                else if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown((int)RwdAction.confirm)) {
                    choice = 1;
                    GameManager.SoundSystem.PlayUI_SFX(SFX_UI_Confirm);
                }

                yield return null;
            }

            gameover_wrapper_inputs.SetActive(false);

            // Retry reloads the current scene; quit goes to scene_gameover.
            if (choice == 1) {
                TransitionModule.S.SceneTransition_Smooth(GameManager.CurrentSceneName, false);
            }
            else {
                TransitionModule.S.SceneTransition_Smooth(scene_gameover.SceneName, true);
            }
        }
        else {
            // Finale: the camera moves to the final bounds, the music stops and the robot starts
            // shaking hard.
            camBounds_final.ForceRegister();
            camBounds_robot.ForceUnregister();

            yield return Yields.WaitForASemiSec;

            LevelSpecific.S.StopWorldMusic(0f);

            GameManager.SoundSystem.PlayW_SFX(SFX_FinalExplosion, robot_cover.position);
            robot.autoJuicer.Launch_ConstantShake(0.2f, 0.2f);

            yield return Yields.WaitForASec;

            color_redPanel.a = 0;
            mat_red.color = color_redPanel;
            meshRenderer_redPanel.enabled = true;

            // Piku gets physics back and walks toward the lake point while the robot swells.
            piku.bodyRb.isKinematic = false;
            piku.WalkTo(pos_inLake, direction.none);
            piku.ForceRoll = false;

            // Same swell as each round's explosion, but eased with a sine and without moving the
            // worms.
            for(float i = 0; i < 2; i += Time.deltaTime) {

                robot_cover.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.14f, EasingFunction.EaseInOutSine(0,1,i / 2f));

                color_redPanel.a = Mathf.Lerp(0, 0.8f, i / 2);
                mat_red.color = color_redPanel;

                yield return null;
            }

            helix.enabled = false;
            yield return Yields.WaitForThreeThirdSec;

            // The robot's object is turned off and replaced by explosion and debris particles,
            // with a strong camera shake and rumble.
            robot.autoJuicer.gameObject.SetActive(false);
            particles_explosion.Play();
            particles_robotPieces.Play();
            LevelSpecific.S.PikuCam.Shake(1f, 2f);
            PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_bigExplosion, 0.8f);
            yield return Yields.WaitForASec;

            rb_mayorRobot.gameObject.SetActive(true);
            piku.LookIntenselyAt(mayor);
            mayor.LookIntenselyAt(piku);

            // The mayor's robot eases in over 5 s; the divisor 5 matches duration.
            las_endRobot.Play(false);
            float duration = 5;
            for (float i = 0; i < duration; i += Time.fixedDeltaTime) {
                rb_mayorRobot.MovePosition(Vector2.Lerp(pos_mayorRobot_Start.position, pos_mayorRobot_Onlake.position, EasingFunction.EaseOutSine(0,1,i / 5)));
                yield return Yields.WaitForFixedUpdate;
            }
            rb_mayorRobot.MovePosition(pos_mayorRobot_Onlake.position);

            // Waits for the mayor's final dialogue to finish before moving on.
            yield return mayor._WaitForDialogue(dial_final1, piku);

            float duration2 = 1f;
            for (float i = 0; i < duration2; i += Time.fixedDeltaTime) {
                rb_mayorRobot.MovePosition(Vector2.Lerp(pos_mayorRobot_Onlake.position, pos_mayorRobot_Onlake2.position, EasingFunction.EaseInOutSine(0, 1, i / 1)));
                yield return Yields.WaitForFixedUpdate;
            }
            rb_mayorRobot.MovePosition(pos_mayorRobot_Onlake2.position);

            // The claw keeps the z of claw_posUp, while its x and y track Piku each frame, 6 units
            // above it.
            Vector3 pikuPos = piku.bodyTransform.position;
            pikuPos.z = claw_posUp.position.z;

            float duration3 = 1f;
            for (float i = 0; i < duration3; i += Time.deltaTime) {
                pikuPos.x = piku.bodyTransform.position.x;
                pikuPos.y = piku.bodyTransform.position.y + clawOffset;

                claw.position = Vector3.Lerp(claw_posUp.position, pikuPos, EasingFunction.EaseInOutQuad(0, 1, i / duration3));

                yield return null;
            }


            pikuPos.x = piku.bodyTransform.position.x;
            pikuPos.y = piku.bodyTransform.position.y + clawOffset;

            claw.position = pikuPos;

            // Each frame the right half gets the current angle and the left half gets its
            // negation. The halves go from 30 and -30 to -30.75 and 30.75, so the claw closes
            // symmetrically.
            Vector3 clawAngle = Vector3.forward * -clawAngle_open;

            float duration4 = 0.5f;
            for (float i = 0; i < duration4; i += Time.deltaTime) {
                clawAngle.z = Mathf.Lerp(clawAngle_open, clawAngle_closed, EasingFunction.EaseInQuad(0, 1, i / duration4));

                claw_right.localEulerAngles = clawAngle;
                clawAngle.z = -clawAngle.z;
                claw_left.localEulerAngles = clawAngle;

                pikuPos.x = piku.bodyTransform.position.x;
                pikuPos.y = piku.bodyTransform.position.y + clawOffset;

                claw.position = pikuPos;

                yield return null;
            }
            GameManager.SoundSystem.PlayW_SFX(SFX_OnPickup, piku.bodyTransform.position);

            clawAngle.z = clawAngle_closed;

            claw_right.localEulerAngles = clawAngle;
            clawAngle.z = -clawAngle.z;
            claw_left.localEulerAngles = clawAngle;

            // Parenting Piku to the claw and turning its collider off makes it travel with the
            // claw, with no collisions on the way out.
            piku.Act(expressionEnum.surprised, 0, false);
            piku.LookStopIntense();
            piku.bodyRb.isKinematic = true;
            piku.transform.parent = claw;
            piku.bodyCollider.enabled = false;

            yield return Yields.WaitForASemiSec;

            // Over 5 s the mayor's robot eases out to the end position while tilting to -30
            // degrees.
            float duration5 = 5;
            for (float i = 0; i < duration5; i += Time.fixedDeltaTime) {
                float lerpFactor = EasingFunction.EaseInSine(0, 1, i / 5);
                rb_mayorRobot.MovePosition(Vector2.Lerp(pos_mayorRobot_Onlake2.position, pos_mayorRobot_end.position, lerpFactor));
                rb_mayorRobot.rotation = Mathf.Lerp(0, -30, lerpFactor);
                yield return Yields.WaitForFixedUpdate;
            }
            las_endRobot.Stop(false);

            // Advances the main story before the swipe transition to the success scene.
            MainStory_Manager.S.StartNewSegment(40, false);

            TransitionModule.S.SceneTransition_Smooth(scene_success, true, TransitionType.SWIPE_RIGHT);
        }

        yield break;
    }

    /// <summary>
    /// Returns a rotation about z that points the transform's local up from origin toward target; a
    /// target straight to the right gives -90 degrees.
    /// </summary>
    Quaternion GetAngle(Transform origin, Transform target) {
        Vector2 direction = target.position - origin.position;
        direction.Normalize();

        return Quaternion.LookRotation(Vector3.forward, direction);
    }

    /// <summary>
    /// Rerolls until the result differs from previous, so with a single worm this never returns.
    /// </summary>
    int GetNextTarget(int previous) {
        int next = Random.Range(0, worms.Length);

        while(next == previous) {
            next = Random.Range(0, worms.Length);
        }

        return next;
    }

    /// <summary>
    /// Any trigger entry by Piku switches the camera to manual and marks Piku dead; the coroutine
    /// reacts at its next isDead check.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision) {
        if(!collision.IsPiku()) {
            return;
        }

        LevelSpecific.S.PikuCam.isManual = true;
        isDead = true;
    }
}
