/*
 * Sends trigger entries straight to one hoop and checks the scoring rules against the ball's
 * height and game time. With the hoop at y 5, a ball entering at y 5.4 scores, and at y 4.6 it
 * does not. A hoop with ID 0 adds to score.x and the left text. A collider other than its target
 * is ignored, and entries inside the cooldown are ignored. The test pins that cooldown at more
 * than one second and at most one and a half.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class AreasBasketTests : EngineTest
{
    [Fact]
    public void TheBallDroppingThroughAHoopScoresOnceThenTheHoopCoolsDownAndBallsFromBelowDoNotCount()
    {
        LevelSpecific level = AreasKit.Scene();
        var manager = Make<MountainVillage_BasketManager>();
        manager.Player1 = level.Piku;
        manager.Player2 = PikuRig.Villager(6f);
        manager.ScoreText_Left = new GameObject("Left").AddComponent<TextMeshPro>();
        manager.ScoreText_Right = new GameObject("Right").AddComponent<TextMeshPro>();
        var ballGo = new GameObject("Ball");
        ballGo.AddComponent<Rigidbody2D>().gravityScale = 0f;
        manager.ballKm = ballGo.AddComponent<KickModule>();
        var ball = ballGo.AddComponent<CircleCollider2D>();
        ball.radius = 0.5f;
        var other = new GameObject("Other").AddComponent<CircleCollider2D>();

        var hoopGo = new GameObject("HoopRight");
        hoopGo.transform.position = new Vector3(10f, 5f, 0f);
        var hoop = hoopGo.AddComponent<MountainVillage_Basket_Trigger>();
        hoop.manager = manager;
        hoop.target = ball;
        hoop.ID = 0;
        EngineLoop.Run(2f);

        ballGo.transform.position = new Vector3(10f, 5.4f, 0f);
        // The non-ball collider comes first, so the single point that follows can only come from
        // the ball.
        hoop.SendMessage("OnTriggerEnter2D", other, SendMessageOptions.DontRequireReceiver);
        hoop.SendMessage("OnTriggerEnter2D", ball, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(new Vector2(1f, 0f), manager.score);
        Assert.Equal("1", manager.ScoreText_Left.text);
        Assert.Equal("0", manager.ScoreText_Right.text);

        // One second after the goal the hoop is still cooling down, so this entry from above must
        // not score.
        EngineLoop.Run(1f);
        hoop.SendMessage("OnTriggerEnter2D", ball, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1f, manager.score.x);

        // Half a second later the ball sits 0.4 below the hoop, so this entry is rejected for
        // coming from below.
        EngineLoop.Run(0.5f);
        ballGo.transform.position = new Vector3(10f, 4.6f, 0f);
        hoop.SendMessage("OnTriggerEnter2D", ball, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1f, manager.score.x);

        // The ball from below still restarts the cooldown.
        EngineLoop.Run(1f);
        // One second after the entry from below, an entry from above still fails. Half a second
        // later it scores, for a total of 2.
        ballGo.transform.position = new Vector3(10f, 5.4f, 0f);
        hoop.SendMessage("OnTriggerEnter2D", ball, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1f, manager.score.x);
        EngineLoop.Run(0.5f);
        hoop.SendMessage("OnTriggerEnter2D", ball, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(2f, manager.score.x);
    }
}
