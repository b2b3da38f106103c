/*
 * The HQ giant robot is given three bridge segments at x 0, 4 and 8, with Piku at x 4.2, so the
 * segment at index 1 is the one under him. The robot's bridge-destruction coroutine runs on the
 * engine loop, and the test checks that segment's state and body at fixed times. After the fall,
 * the robot's repair call brings the segment back to its start, and the test follows it back to
 * rest.
 */
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Xunit;

// In the HQ boss fight the giant robot drops the bridge segment under Piku after a
// warning shake, and repairing the bridge brings the fallen segment back where it was.
public class AreasHqBridgeTests : EngineTest
{
    /// <summary>
    /// Builds a segment inactive so its body, collider, mesh transform and renderer are all
    /// assigned before the component's Awake and OnEnable run. The body position and the transform
    /// position are set to the same x.
    /// </summary>
    static HQ_Boss_BridgeSegment Segment(float x)
    {
        var go = new GameObject("Segment");
        go.SetActive(false);
        var segment = go.AddComponent<HQ_Boss_BridgeSegment>();
        segment.rb = go.AddComponent<Rigidbody2D>();
        segment.rb.isKinematic = true;
        segment.rb.position = new Vector2(x, 0f);
        go.transform.position = new Vector3(x, 0f, 0f);
        segment.collido = go.AddComponent<BoxCollider2D>();
        segment.meshTransform = new GameObject("Mesh").transform;
        segment.meshTransform.SetParent(go.transform, false);
        segment.meshRenderer = segment.meshTransform.gameObject.AddComponent<MeshRenderer>();
        go.SetActive(true);
        return segment;
    }

    [Fact]
    public void TheSegmentUnderPikuShakesFallsAndIsRepairedToItsPlace()
    {
        PikuIdentity(new Vector2(4.2f, 3f));
        var robotGo = new GameObject("GiantRobot");
        robotGo.SetActive(false);
        var robot = robotGo.AddComponent<HQ_Boss_GiantRobot>();
        robot.rb = robotGo.AddComponent<Rigidbody2D>();
        robot.rb.isKinematic = true;
        // Nearest to Piku's x of 4.2 is the segment at 4, index 1, which is the one the attack
        // should drop.
        robot.bridgeSegments = new[] { Segment(0f), Segment(4f), Segment(8f) };
        robotGo.SetActive(true);
        EngineLoop.Frame();
        HQ_Boss_BridgeSegment under = robot.bridgeSegments[1];

        robot.StartCoroutine(robot._LaunchBridgeDestruction());
        // At 0.3 s the segment is only warning: shaking but still kinematic, so it has not moved.
        EngineLoop.Run(0.3f);
        Assert.Equal(HQ_Boss_BridgeSegment.BridgeSegmentState.SHAKING, under.CurrentState);
        Assert.True(under.rb.isKinematic);
        // By 0.9 s in all, it is dynamic and has dropped below y -0.1, while the segment at index
        // 0 stays at rest.
        EngineLoop.Run(0.6f);
        Assert.False(under.rb.isKinematic);
        Assert.True(under.rb.position.y < -0.1f);
        Assert.Equal(HQ_Boss_BridgeSegment.BridgeSegmentState.RESTING, robot.bridgeSegments[0].CurrentState);

        // With that segment gone, the next one nearest Piku is the robot's target.
        Assert.Equal(2, robot.GetSegmentUnderPiku());

        // Repair snaps the fallen body back to its start (4, 0) and makes it kinematic again at
        // once. The segment then reappears over the next 0.5 s, ending at full mesh scale and
        // again counting as Piku's segment.
        robot.RepairBridge();
        Assert.Equal(HQ_Boss_BridgeSegment.BridgeSegmentState.REAPPEARING, under.CurrentState);
        Assert.Equal(new Vector2(4f, 0f), under.rb.position);
        Assert.True(under.rb.isKinematic);
        EngineLoop.Run(0.5f);
        Assert.Equal(HQ_Boss_BridgeSegment.BridgeSegmentState.RESTING, under.CurrentState);
        Assert.Equal(Vector3.one, under.meshTransform.localScale);
        Assert.Equal(1, robot.GetSegmentUnderPiku());
    }
}
