/*
 * Builds a zipline and a pedal boat from bare GameObjects next to a Piku rig. Piku is brought into
 * their action triggers by sending OnTriggerEnter2D directly, each ride is started with a tap of
 * button 3, and Piku's body is then sampled frame by frame. The zipline test times the ride and
 * checks its lowest point and the release speed. The boat test checks that Piku stays on the seat
 * while pedalling both ways and is lifted off on Eject.
 */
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
        // Running 0.3 s first lets the new components start before the trigger message arrives.
        EngineLoop.Run(0.3f);
        start.actionModule.SendMessage("OnTriggerEnter2D", piku.actionDetector.collido, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);

        StoryRig.Tap(3);
        Assert.Equal(RigidbodyType2D.Kinematic, piku.bodyRb.bodyType);
        Assert.Equal(NPC.movementEnum.Custom, piku.state_Movement);

        float rideStart = -1f, rideEnd = -1f, lowest = float.PositiveInfinity;
        Vector2 release = Vector2.zero;
        // If Piku is never released, the 120-frame cap ends the loop; rideEnd then stays -1 and
        // the duration check fails.
        for (int frame = 0; frame < 120 && rideEnd < 0f; frame++)
        {
            EngineLoop.Frame();
            Vector2 p = piku.bodyRb.position;
            // The ride is timed from the first frame Piku is past point A, not from the tap.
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
        // The expected low point is 4 - 2.5 × 0.875 = 1.8125, with 0.05 of room below and 0.15
        // above.
        Assert.InRange(lowest, 4f - 2.5f * 0.875f - 0.05f, 4f - 2.5f * 0.875f + 0.15f);
        Assert.InRange(release.x, 13f, 15f);
        // Piku must be let go near point B at x = 11.5.
        Assert.InRange(piku.bodyRb.position.x, 11.4f, 12f);
    }

    static Transform Part(Transform boat, string name, float x, float y)
    {
        var part = new GameObject(name).transform;
        // With worldPositionStays false, x and y are local to the parent. With a null parent, as
        // for the limits, they are world coordinates.
        part.SetParent(boat, false);
        part.localPosition = new Vector3(x, y, 0f);
        return part;
    }

    [Fact]
    public void PedalBoatHoldsItsRiderOnTheSeatWhileStandingAndPedallingBothWaysAndLetsHimGoOnEject()
    {
        var piku = PikuRig.Build(4f);
        var go = new GameObject("PedalBoat");
        // The boat stays inactive while its fields are wired, so its Awake and OnEnable run only
        // after all of them are set.
        go.SetActive(false);
        go.transform.position = new Vector3(4f, 1f, 0f);
        var boat = go.AddComponent<PedalBoat>();
        boat.rb = go.AddComponent<Rigidbody2D>();
        // Zero gravity keeps the boat from falling from y = 1.
        boat.rb.gravityScale = 0f;
        boat.joint = go.AddComponent<FixedJoint2D>();
        boat.joint.enabled = false;
        boat.transform_seat = Part(go.transform, "Seat", 0f, 0.5f);
        boat.transform_centerOfMass = Part(go.transform, "CenterOfMass", 0f, 0f);
        boat.transform_pedalWrapper = Part(go.transform, "Pedals", 0.5f, 0f);
        boat.transform_pedal_L = Part(boat.transform_pedalWrapper, "PedalL", 0f, -0.3f);
        boat.transform_pedal_R = Part(boat.transform_pedalWrapper, "PedalR", 0f, 0.3f);
        boat.transform_footTarget_L = Part(boat.transform_pedal_L, "FootL", 0f, 0f);
        boat.transform_footTarget_R = Part(boat.transform_pedal_R, "FootR", 0f, 0f);
        // The limits at -20 and 40 leave room to pedal well over 3 units either way from x = 4.
        boat.limit_start = Part(null, "Start", -20f, 0f);
        boat.limit_end = Part(null, "End", 40f, 0f);
        boat.actionModule = go.AddComponent<ActionModule>();
        boat.actionModule.TriggerCollider = go.AddComponent<CircleCollider2D>();
        boat.actionModule.TriggerCollider.isTrigger = true;
        boat.actionModule.TriggerCollider.radius = 2.5f;
        go.SetActive(true);
        EngineLoop.Run(0.3f);
        boat.actionModule.SendMessage("OnTriggerEnter2D", piku.actionDetector.collido, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Run(0.3f);

        StoryRig.Tap(3);
        Assert.True(StoryRig.RunUntil(() => boat.passenger == piku, 1f));
        // The seated offset from the boat body is the reference that every later check compares
        // with.
        Vector2 seated = piku.bodyRb.position - boat.rb.position;
        EngineLoop.Run(0.5f);
        Assert.True(Vector2.Distance(piku.bodyRb.position - boat.rb.position, seated) < 0.05f);

        foreach (float axis in new[] { 1f, -1f })
        {
            float from = boat.rb.position.x;
            StoryRig.Pad.SetAxis(0, axis);
            EngineLoop.Run(1.2f);
            // Multiplying by the axis lets one check require over 3 units of travel in the
            // pedalled direction for both signs.
            Assert.True((boat.rb.position.x - from) * axis > 3f);
            Assert.True(Vector2.Distance(piku.bodyRb.position - boat.rb.position, seated) < 0.05f);
        }
        StoryRig.Pad.SetAxis(0, 0f);

        boat.Eject();
        Assert.False(boat.joint.enabled);
        EngineLoop.Run(0.1f);
        // After Eject, Piku must sit more than 0.2 higher relative to the boat than when seated.
        Assert.True(piku.bodyRb.position.y - boat.rb.position.y > seated.y + 0.2f);
    }
}
