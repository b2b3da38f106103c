using UnityEngine;
using Xunit;

public class CharactersVehicleTests : EngineTest
{
    [Fact]
    public void ActionAtAZiplineEndRidesTenUnitsInHalfASecondWithSagThenFlingsPikuAtFifteen()
    {
        var piku = PikuRig.Build();
        var line = new GameObject("Zipline").AddComponent<Zipline>();
        line.lineRendo = line.gameObject.AddComponent<LineRenderer>();
        line.pointA = new GameObject("A").transform;
        line.pointA.position = new Vector3(1.5f, 4f, 0f);
        line.pointB = new GameObject("B").transform;
        line.pointB.position = new Vector3(11.5f, 4f, 0f);
        var start = line.pointA.gameObject.AddComponent<ZiplinePoint>();
        start.script = line;
        start.StartPoint = 0;
        start.actionModule = line.pointA.gameObject.AddComponent<ActionModule>();
        start.actionModule.TriggerCollider = line.pointA.gameObject.AddComponent<CircleCollider2D>();
        start.actionModule.TriggerCollider.isTrigger = true;
        start.actionModule.TriggerCollider.radius = 2.5f;
        start.actionModule.ActionType = ActionTypeEnum.ZIPLINE;
        start.actionModule.OnlyWhenWalking = false;
        EngineLoop.Run(0.3f);
        start.actionModule.SendMessage("OnTriggerEnter2D", piku.actionDetector.collido, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);

        StoryRig.Tap(3);
        Assert.Equal(RigidbodyType2D.Kinematic, piku.bodyRb.bodyType);
        Assert.Equal(NPC.movementEnum.Custom, piku.state_Movement);

        float rideStart = -1f, rideEnd = -1f, lowest = float.PositiveInfinity;
        Vector2 release = Vector2.zero;
        for (int frame = 0; frame < 120 && rideEnd < 0f; frame++)
        {
            EngineLoop.Frame();
            Vector2 p = piku.bodyRb.position;
            if (rideStart < 0f && p.x > line.pointA.position.x + 0.01f)
            {
                rideStart = Time.fixedTime;
            }
            if (rideStart >= 0f)
            {
                lowest = Mathf.Min(lowest, p.y);
            }
            if (piku.bodyRb.bodyType == RigidbodyType2D.Dynamic)
            {
                rideEnd = Time.fixedTime;
                release = piku.bodyRb.velocity;
            }
        }

        Assert.True(rideStart >= 0f);
        Assert.InRange(rideEnd - rideStart, 0.44f, 0.52f);
        Assert.InRange(lowest, 4f - 2.5f * 0.875f - 0.05f, 4f - 2.5f * 0.875f + 0.15f);
        Assert.InRange(release.x, 13f, 15f);
        Assert.InRange(piku.bodyRb.position.x, 11.4f, 12f);
    }
}
