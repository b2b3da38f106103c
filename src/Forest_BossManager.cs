/*
 * Runs the forest boss fight as a single coroutine, started by LaunchBattle once Start has hooked
 * the pinecone's kick event and set the stage camera bounds. Each round makes the robot strike
 * once or twice, then has a villager throw the explosive pinecone for Piku to kick. A kick flies
 * the pinecone into the robot, adds a hit and shows a crack, and the third hit wins the fight. If
 * the saw touches Piku, the fight ends in a game-over screen that waits for retry or skip input.
 * The kick flag, RobotHealth and the global time scale are shared between the coroutine, the event
 * handler and the robot.
 */
using System.Collections;
using UnityEngine;

public class Forest_BossManager : MonoBehaviour
{
    public Forest_BossRobot GiantRobot;
    public Piku piku;
    public PikuCamera_SinglePlayer PikuCam;
    public Transform RespawnPosition;
    
    public Villager Villager_Left;
    public Villager Villager_Right;

    public CamBounds camBounds_robot;
    public CamBounds camBounds_stage;

    public Transform RobotTarget;
    public ExplosivePineCone pinecone;

    public Transform PineconeSpawn_Left;
    public Transform PineconeSpawn_Right;

    public PathBase[] LeftPaths;
    public PathBase[] RightPaths;


    public LayerMask layersPinecone;
    /// <summary>
    /// Set only by OnPineconeKicked, cleared before each throw and read by the wait loop to tell a
    /// kick from a miss.
    /// </summary>
    private bool pineconeKicked;


    private dialogueSegment dial_bossStart = new dialogueSegment("bossStart", dialogueType.SceneSpecific);
    private dialogueSegment dial_bossCatch = new dialogueSegment("bossCatch", dialogueType.SceneSpecific);


    private WaitForSeconds WaitFor_Long = new WaitForSeconds(1.5f);
    private WaitForSeconds WaitFor_Medium = new WaitForSeconds(1f);
    private WaitForSeconds WaitFor_Short = new WaitForSeconds(0.5f);

    public UI_HealthBar Health_Robot;
    /// <summary>
    /// Counts hits taken rather than health left: each kick adds one, the value selects the crack
    /// renderer, and reaching 3 ends the fight. It also makes the S attack variants more likely.
    /// </summary>
    public int RobotHealth;

    public MeshRenderer[] renderer_cracks;
    public SceneSO NextScene;

    public SFX_Object SFX_OnPineconeLaunch;

    [Header("GameOver screen")]
    public GameObject gameover_wrapper;
    public UnityEngine.UI.Image background;
    public RectTransform rectTransform_gameOver;

    public GameObject gameover_wrapper_inputs;
    public SFX_Object SFX_UI_Confirm;
    public SFX_Object SFX_UI_Back;
    public dialogueSO dialSheet;

    private const string Instructions_Title = "robotBoss_instructions_Title";
    private const string Instructions_Text = "robotBoss_instructions";

    public Vector2 PineconeVelocitySpawn = new Vector2(27, 0f);

    /// <summary>
    /// The x of each vector bounds the horizontal launch speed and the y bounds the vertical one.
    /// With both at the default (12, 16), every left throw launches at exactly (12, 16) and every
    /// right throw at (-12, 16).
    /// </summary>
    public Vector2 minVelocityRange = new Vector2(12, 16);
    public Vector2 maxVelocityRange = new Vector2(12, 16);

    /// <summary>
    /// Pinecone-to-Piku distances that map onto the slow-motion range: at minRange or closer time
    /// runs slowest, and at maxRange or farther it runs at normal speed.
    /// </summary>
    public float minRange = 3f;
    public float maxRange = 10f;

    public void Start()
    {
        Villager_Left.LookIntenselyAt(piku);
        Villager_Right.LookIntenselyAt(piku);

        pinecone.km.Event_Kicked += OnPineconeKicked;
        LevelSpecific.S.PikuCam.InstantBounds(camBounds_stage);
    }
    public void LaunchBattle() {
        StartCoroutine(_GameLoop());
    }
    public void OnPineconeKicked(NPC npc, Vector2 impactPoint, Vector2 direction)
    {
        pineconeKicked = true;
    }
 
    private IEnumerator _GameLoop()
    {
        // Waits for the scene transition to finish so the opening dialogue does not start
        // underneath it.
        while (TransitionModule.S.isPlaying)
        {
            yield return null;
        }

        yield return Villager_Left._WaitForDialogue(dial_bossStart, piku, DialMove.None);
        
        yield return Yields.WaitForASec;

        bool isDone = false;
        bool success = false;

        bool hasDoneCatchDialogue = false;
        
        while (!isDone)
        {
            bool isDone_Attacking = false;

            // The integer overload excludes its upper bound, so each round has 1 or 2 strikes.
            int StrikesCount = UnityEngine.Random.Range(1, 3);

        
            // Attacking
            while (!isDone_Attacking)
            {
                if (UnityEngine.Random.value > 0.5f)
                {
                    // The chance of the S variant grows with hits taken: at RobotHealth 0 it is
                    // 0.1, and at 2 it is 0.3.
                    float chance = ((1 + RobotHealth) * 0.1f);
                    
                    if (UnityEngine.Random.value < chance)
                    {
                        GiantRobot.LaunchAttack_LeftS();
                    } else
                    {
                        GiantRobot.LaunchAttack_Left();
                    }

                }
                else
                {
                    float chance = ((1 + RobotHealth) * 0.1f);
                    if (UnityEngine.Random.value < chance)
                    {
                        GiantRobot.LaunchAttack_RightS();
                    } else
                    {
                        GiantRobot.LaunchAttack_Right();
                    }
                }

                // Wait for attack
                bool hasBeenTouched = false;

                // Polled every frame until the robot's isAttacking goes false, and only its
                // FinishAttack clears that flag.
                while (GiantRobot.isAttacking)
                {
                    // The guard makes the kill and the villagers' reactions fire once per strike,
                    // even though the colliders keep touching over several frames.
                    if (hasBeenTouched == false)
                    {
                        if (GiantRobot.sawCollider.IsTouching(piku.bodyCollider))
                        {
                            hasBeenTouched = true;


                            Villager_Right.Jump();
                            Villager_Left.Jump();

                            Villager_Right.Act(expressionEnum.sad);
                            Villager_Left.Act(expressionEnum.sad);

                            piku.Kill();
                        }
                    }

                    yield return null;
                }

                if (hasBeenTouched)
                {
                    // Runs after the strike animation has finished and ends both loops.
                    // StrikesCount is zeroed so the decrement below also exits the attack loop.
                    piku.PlayerInput();
                    isDone = true;
                    isDone_Attacking = true;

                    StrikesCount = 0;
                }

                yield return null;

                StrikesCount--;

                if (StrikesCount <= 0)
                {
                    isDone_Attacking = true;
                }
            }

            // After a death the pinecone phase is skipped and control goes to the game-over
            // branch.
            if (isDone)
            {
                break;
            }
            
            // Pinecone

            bool isDone_Pinecone = false;

            // The body runs once per round, because every path through it sets isDone_Pinecone or
            // ends the fight.
            while (!isDone_Pinecone)
            {
                // Cleared before each throw so that a kick from the previous throw is not counted
                // again.
                pineconeKicked = false;


                if (UnityEngine.Random.value > 0.5f)
                {

                    // Spawn
                    if (hasDoneCatchDialogue == false)
                    {
                        hasDoneCatchDialogue = true;
                        yield return Villager_Left._WaitForDialogue(dial_bossCatch, piku, DialMove.None);
                        yield return Yields.WaitForASemiSec;
                    }

                    GameManager.SoundSystem.PlayW_SFX(SFX_OnPineconeLaunch, Villager_Left.bodyTransform.position);
                    yield return Yields.WaitForASemiSec;
                    Villager_Left.Jump();

                    // Position and rotation are reset before Reset and the new velocity, so each
                    // throw starts from the spawn point.
                    pinecone.transform.position = PineconeSpawn_Left.position;
                    pinecone.transform.localEulerAngles = Vector3.zero;

                    pinecone.Reset();
                    pinecone.rb.velocity = new Vector2(UnityEngine.Random.Range(minVelocityRange.x, maxVelocityRange.x), UnityEngine.Random.Range(minVelocityRange.y, maxVelocityRange.y));
                    // The starting slow motion lasts only until the wait loop recomputes the time
                    // scale on the next fixed step.
                    Time.timeScale = 0.25f;
                }
                else
                {
                    if (hasDoneCatchDialogue == false)
                    {
                        hasDoneCatchDialogue = true;
                        yield return Villager_Right._WaitForDialogue(dial_bossCatch, piku, DialMove.None);
                        yield return Yields.WaitForASemiSec;
                    }
                    GameManager.SoundSystem.PlayW_SFX(SFX_OnPineconeLaunch, Villager_Right.bodyTransform.position);
                    yield return Yields.WaitForASemiSec;
                    Villager_Right.Jump();
                    pinecone.transform.position = PineconeSpawn_Right.position;
                    pinecone.transform.localEulerAngles = Vector3.zero;

                    pinecone.Reset();
                    // The negated x sends a throw from the right spawn toward the left.
                    pinecone.rb.velocity = new Vector2(UnityEngine.Random.Range(-minVelocityRange.x, -maxVelocityRange.x), UnityEngine.Random.Range(minVelocityRange.y, maxVelocityRange.y));

                    Time.timeScale = 0.25f;
                }

                // Wait for touch
                while (!pinecone.rb.IsTouchingLayers(layersPinecone) && !pineconeKicked)
                {

                   
                    // Slow down time
                    float distance = Vector2.Distance(pinecone.rb.position, piku.bodyRb.position);
                    // Example with the defaults 3 and 10: a distance of 6.5 gives a lerp of 0.5
                    // and a time scale of 0.59375. A distance of 3 or less gives 0.1875.
                    float lerp = Mathf.InverseLerp(minRange, maxRange, distance);
                    Time.timeScale = Mathf.Lerp(0.1875f, 1f, lerp);
                    // Scaling the fixed step along with time keeps physics at 50 steps per real
                    // second, so motion stays smooth while slowed.
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;

                    yield return Yields.WaitForFixedUpdate;
                }

                // Normal speed is restored before the flight to the robot, which steps by
                // fixedDeltaTime, and before the waits that follow.
                Time.timeScale = 1f;
                Time.fixedDeltaTime = 0.02f * Time.timeScale;

                if (pineconeKicked)
                {
                    Vector2 pineconeStartPosition = pinecone.rb.position;


                    // Lerp the pinecone to the robot
                    camBounds_robot.ForceRegister();
                    // With fixedDeltaTime back at 0.02, this takes 23 fixed steps, about 0.45 s.
                    // It sets the body's position directly rather than its velocity.
                    for (float i = 0; i < 0.45f; i += Time.fixedDeltaTime)
                    {
                        pinecone.rb.position = Vector2.Lerp(pineconeStartPosition, RobotTarget.position, i / 0.45f);
                        yield return Yields.WaitForFixedUpdate;
                    }


                    pinecone.Explode();


                    // Hit
                    Villager_Right.Jump();
                    Villager_Left.Jump();

                    Villager_Right.Act(expressionEnum.excited, 1f);
                    Villager_Left.Act(expressionEnum.excited, 1f);
                    LevelSpecific.S.PikuCam.Shake(0.2f, 5f);

                    GiantRobot.LaunchHit();

                    RobotHealth++;
                    // From RobotHealth 0, the first hit enables renderer_cracks[0], so the array
                    // needs one entry for every hit up to the third.
                    renderer_cracks[RobotHealth - 1].enabled = true;
                    
                    // The third hit sets all three flags, so both loops end and the victory branch
                    // runs.
                    if (RobotHealth == 3)
                    {
                        isDone = true;
                        isDone_Pinecone = true;
                        success = true;
                    }

                } else 
                {
                    
                    // A miss: the pinecone explodes where it touched and RobotHealth does not
                    // change.
                    pinecone.Explode();
                }

                if (isDone == false) {

                    // The next round waits until the explosion has finished, then holds a further
                    // 1.5 s before releasing the robot camera bounds.
                    while (pinecone.hasExploded == false)
                    {
                        yield return null;
                    }
                    yield return Yields.WaitForASec;
                        yield return Yields.WaitForASemiSec;
                    camBounds_robot.ForceUnregister();
                    yield return Yields.WaitForASec;
                    isDone_Pinecone = true;

                    yield return null;
                }
            }

        }

        if (success)
        {
            // Victory: the robot's destroy animation plays, the villagers celebrate, and then the
            // story segment and a persistent completion flag are set before moving on.
            GiantRobot.Destroy();
            yield return Yields.WaitFor3Secs;


            camBounds_robot.ForceUnregister();


            Villager_Right.Jump();
            Villager_Left.Jump();

            Villager_Right.Act(expressionEnum.excited, 0f);
            Villager_Left.Act(expressionEnum.excited, 0f);


            Villager_Left.Dance();
            Villager_Right.Dance();

            yield return Yields.WaitFor4Secs;

            MainStory_Manager.S.StartNewSegment(24);
            Pikuniku.Persistence.DataManager.Set<bool>("ForestBoss_Done", true);
            TransitionModule.S.SceneTransition_Smooth(NextScene.SceneName, true);
        }
        else
        {

            // Counts losses in persistent data, starting from 0 when no value has been stored.
            int attempts = Pikuniku.Persistence.DataManager.Get<int>("ForestBoss_Attempts", 0);
            Pikuniku.Persistence.DataManager.Set<int>("ForestBoss_Attempts", attempts + 1);
            yield return Yields.WaitForASec;

            // The background and panel are made invisible before the wrapper is enabled, so the
            // screen does not flash fully shown for a frame.
            var color_gameOverBG = background.color;
            color_gameOverBG.a = 0;
            background.color = color_gameOverBG;
            rectTransform_gameOver.localScale = Vector3.zero;
            gameover_wrapper_inputs.SetActive(false);


            gameover_wrapper.SetActive(true);
            // Animates over about one second of game time. The spring easing can overshoot 1,
            // which LerpUnclamped lets show, and the scale is set to exactly one afterward.
            for (float i = 0; i < 1f; i += Time.deltaTime)
            {
                rectTransform_gameOver.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, EasingFunction.Spring(0.0f, 1.0f, i));
                color_gameOverBG.a = Mathf.Lerp(0, 0.8f, EasingFunction.EaseOutSine(0f,1f, i));
                background.color = color_gameOverBG;
                yield return null;
            }
            rectTransform_gameOver.localScale = Vector3.one;

            yield return Yields.WaitForASec;

            // Set Continue
            gameover_wrapper_inputs.SetActive(true);

            int choice = 0;

            while (choice == 0)
            {
                // Input is ignored while the game is paused or a transition is playing.
                if (GameManager.isPausing || TransitionModule.S.isPlaying) {
                    yield return null;
                } else
                {
                    // Rewired action 5 gives choice 2 with the back sound, and action 3 gives
                    // choice 1 with the confirm sound. If both are pressed in the same frame,
                    // action 5 is taken.
                    if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(5)) {
                        GameManager.SoundSystem.PlayUI_SFX(SFX_UI_Back);
                        choice = 2;
                    } else if (PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(3)) {
                        GameManager.SoundSystem.PlayUI_SFX(SFX_UI_Confirm);
                        choice = 1;
                    }
                    yield return null;
                }
            }
            gameover_wrapper_inputs.SetActive(false);

            // Choice 1 reloads the current scene for a retry. Choice 2 goes to NextScene, the same
            // scene the victory branch loads.
            if (choice == 1)
            {

                TransitionModule.S.SceneTransition_Smooth(GameManager.CurrentSceneName, true);
            }
            else
            {
                TransitionModule.S.SceneTransition_Smooth(NextScene.SceneName, true);
            }
        }
    }
}
