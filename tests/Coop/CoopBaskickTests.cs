/*
 * Builds the match under an inactive GameObject and activates it once everything is wired: a
 * gravity-free ball, two kinematic platforms at their hidden height, score and countdown texts,
 * end effects and two basket triggers. Build and the helpers share state through the fields, so
 * each test calls Build first. Dunk places the ball just above a basket and sends the trigger
 * message, and both tests score this way.
 */
using TMPro;
using UnityEngine;
using Xunit;

// The co-op Baskick match: platforms rise, a 3-2-1 countdown hands control to both players, and a
// ball dropping through a basket scores for that side; the first to 3 wins.
public class CoopBaskickTests : EngineTest
{
    /// <summary>
    /// Set by Build and read by the helpers and the tests.
    /// </summary>
    COOP_Baskick match;
    COOP_Baskick_BasketTrigger leftBasket;
    COOP_Baskick_BasketTrigger rightBasket;
    Piku player1;
    Piku player2;

    void Build()
    {
        WorldKit.Transitions();
        player1 = PikuRig.Build(-5f);
        // The second player is another Piku, named Niku, standing at x = 5 and sharing the level
        // camera, with vibrations off.
        player2 = PikuRig.Legged<Piku>("Niku", new Vector2(5f, PikuRig.GroundTop + 1.6f), "Player");
        player2.PersonnalCamera = LevelSpecific.S.PikuCam;
        player2.allowVibrations = false;
        LevelSpecific.S.Niku = player2;

        var go = new GameObject("Baskick");
        // Kept inactive until every field is set, so the match's Awake and OnEnable see the full
        // setup.
        go.SetActive(false);
        match = go.AddComponent<COOP_Baskick>();
        var ball = new GameObject("Ball");
        ball.transform.position = new Vector3(0f, 6f, 0f);
        match.ballRb = ball.AddComponent<Rigidbody2D>();
        // Zero gravity holds the ball where it is placed until a test moves it.
        match.ballRb.gravityScale = 0f;
        match.ballCollider = ball.AddComponent<CircleCollider2D>();
        match.ballKm = ball.AddComponent<KickModule>();
        match.Player1 = player1;
        match.Player2 = player2;
        match.ScoreText_Left = new GameObject("ScoreL").AddComponent<TextMeshPro>();
        match.ScoreText_Right = new GameObject("ScoreR").AddComponent<TextMeshPro>();
        match.PlatformL = Platform("PlatformL", -5f);
        match.PlatformR = Platform("PlatformR", 5f);
        // Platforms start at the hide height -2 and are expected to have risen to the show height
        // 0 by the time the countdown shows.
        match.PlatformL_HidePosition = Point(-5f, -2f);
        match.PlatformR_HidePosition = Point(5f, -2f);
        match.PlatformL_ShowPosition = Point(-5f, 0f);
        match.PlatformR_ShowPosition = Point(5f, 0f);
        match.CountdownText = new GameObject("Countdown").AddComponent<TextMeshPro>();
        match.CountdownText.enabled = false;
        match.countdownAutoJuicer = match.CountdownText.gameObject.AddComponent<AutoJuicer>();
        match.camBounds = Make<CamBounds>();
        match.camBounds.ForScriptOnly = true;
        match.camBounds.size = new Vector2(30f, 20f);
        match.MusicAS = go.AddComponent<AudioSource>();
        match.scoreWrapper = new GameObject("Score");
        match.scoreWrapper.SetActive(false);
        match.final_cloudWrapper = Point(0f, 8f);
        match.final_cloudTransform = match.final_cloudWrapper;
        match.final_cloudRenderer = match.final_cloudWrapper.gameObject.AddComponent<MeshRenderer>();
        match.final_cloudParticles = match.final_cloudWrapper.gameObject.AddComponent<ParticleSystem>();
        match.final_confettiWrapper = Point(0f, 8f);
        match.final_confettiParticles = match.final_confettiWrapper.gameObject.AddComponent<ParticleSystem>();
        match.canvas_inputs = new GameObject("Inputs").AddComponent<Canvas>();
        match.canvas_inputs.enabled = false;
        match.scene_titleScreen = MenuKit.Scene("Title");
        match.scene_coopBaskick = MenuKit.Scene("Baskick");
        go.SetActive(true);

        // ID 0 is the left basket, which scores into match.score.x, and ID 1 the right one, which
        // scores into .y, as the asserts show.
        leftBasket = Basket(0, -8f);
        rightBasket = Basket(1, 8f);
    }

    static Rigidbody2D Platform(string name, float x)
    {
        var rb = new GameObject(name).AddComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.position = new Vector2(x, -2f);
        return rb;
    }

    static Transform Point(float x, float y)
    {
        var t = new GameObject("Point").transform;
        t.position = new Vector3(x, y, 0f);
        return t;
    }

    COOP_Baskick_BasketTrigger Basket(int id, float x)
    {
        var basket = Make<COOP_Baskick_BasketTrigger>("Basket" + id);
        basket.transform.position = new Vector3(x, 4f, 0f);
        basket.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        basket.manager = match;
        basket.target = match.ballCollider;
        basket.ID = id;
        return basket;
    }

    // The ball falls into the basket from above.
    void Dunk(COOP_Baskick_BasketTrigger basket)
    {
        match.ballRb.position = (Vector2)basket.transform.position + Vector2.up * 0.5f;
        // The frame between placing the ball and sending the trigger lets the physics body take
        // its new position first.
        EngineLoop.Frame();
        basket.SendMessage("OnTriggerEnter2D", match.ballCollider, SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void CountdownThenThreeBasketsOnTheLeftWinTheMatchForPlayerOne()
    {
        Build();
        Assert.True(StoryRig.RunUntil(() => match.CountdownText.enabled, 3f));
        Assert.Equal("3", match.CountdownText.text);
        Assert.Equal(0f, match.PlatformL.position.y, 1);
        // Until the countdown ends, player 1 is not under player input.
        Assert.NotEqual(NPC.behaviourEnum.PlayerInput, player1.behaviourState);

        // At GO! both players are handed to player input.
        Assert.True(StoryRig.RunUntil(() => match.CountdownText.text == "GO!", 4f));
        Assert.Equal(NPC.behaviourEnum.PlayerInput, player1.behaviourState);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, player2.behaviourState);
        Assert.True(StoryRig.RunUntil(() => match.scoreWrapper.activeSelf, 2f));

        for (int i = 0; i < 3; i++)
        {
            Dunk(leftBasket);
            // 1.5 s between dunks is longer than the basket's 1.25 s wait, so all three dunks
            // count.
            EngineLoop.Run(1.5f);
        }
        Assert.Equal(new Vector2(3f, 0f), match.score);
        Assert.Equal("3", match.ScoreText_Left.text);
        Assert.Equal("0", match.ScoreText_Right.text);

        // The winner gets the confetti, the loser the rain cloud; then the replay / title prompt.
        Assert.True(StoryRig.RunUntil(() => match.canvas_inputs.enabled, 8f));
        // Compared to three decimals, the effects sit at each player's x.
        Assert.Equal(player1.bodyRb.position.x, match.final_confettiWrapper.position.x, 3);
        Assert.Equal(player2.bodyRb.position.x, match.final_cloudWrapper.position.x, 3);
        Assert.True(match.final_cloudRenderer.enabled);
    }

    [Fact]
    public void BasketCountsOnlyTheBallFromAboveOnceEvery125Seconds()
    {
        Build();
        EngineLoop.Run(2f);

        // Another object, or the ball coming up from below: no point.
        leftBasket.SendMessage("OnTriggerEnter2D", player1.bodyCollider, SendMessageOptions.DontRequireReceiver);
        // One unit below the right basket, with a frame to settle, so the ball enters from under
        // it.
        match.ballRb.position = (Vector2)rightBasket.transform.position + Vector2.down;
        EngineLoop.Frame();
        rightBasket.SendMessage("OnTriggerEnter2D", match.ballCollider, SendMessageOptions.DontRequireReceiver);
        // Neither the player's collider nor the ball from below has scored.
        Assert.Equal(Vector2.zero, match.score);

        // From below started the basket's 1.25 s wait: a dunk right after is ignored, one later counts.
        Dunk(rightBasket);
        Assert.Equal(Vector2.zero, match.score);
        // 1.3 s passes the 1.25 s wait started by the entry from below.
        EngineLoop.Run(1.3f);
        Dunk(rightBasket);
        Assert.Equal(new Vector2(0f, 1f), match.score);
        Assert.Equal("1", match.ScoreText_Right.text);
        // Each basket keeps its own wait, so the right basket's point just now does not block the
        // left one.
        Dunk(leftBasket);
        Assert.Equal(new Vector2(1f, 1f), match.score);
    }
}
