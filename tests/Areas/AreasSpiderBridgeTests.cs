/*
 * Tests the spider bridge event at two story stages. Helpers build physics lines with kinematic
 * pins and gravity-free segments, a bridge script wired to the spider, a tree platform, four lines
 * and jump points, and a spider whose kick module drives its body. At segment 3 the bridge starts
 * broken. Landing on the tree unfolds the spider's rope, and a kick from the spider's left breaks
 * the rope. The spider then jumps along a curve to the landing point, the bridge is laid between
 * the pin positions and a dialogue plays. At segment 4 the bridge starts repaired, and only the
 * third kick, after two silent ones, draws a complaint.
 */
using UnityEngine;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class AreasSpiderBridgeTests : EngineTest
{
    static PhysicLine Line(string name, int count)
    {
        var go = new GameObject(name);
        // The object stays inactive during setup, so the line component starts with its pins,
        // segments and material already assigned.
        go.SetActive(false);
        var line = go.AddComponent<PhysicLine>();
        line.pinPoint1 = new GameObject("Pin1").AddComponent<Rigidbody2D>();
        line.pinPoint1.isKinematic = true;
        line.pinPoint2 = new GameObject("Pin2").AddComponent<Rigidbody2D>();
        line.pinPoint2.isKinematic = true;
        line.segments = new PhysicLineSegment[count];
        for (int i = 0; i < count; i++)
        {
            var segGo = new GameObject("Segment" + i);
            var segment = new PhysicLineSegment();
            segment.rb = segGo.AddComponent<Rigidbody2D>();
            segment.rb.gravityScale = 0f;
            segment.collider = segGo.AddComponent<CircleCollider2D>();
            segment.joint = segGo.AddComponent<DistanceJoint2D>();
            line.segments[i] = segment;
        }
        line.SnapLine2 = go.AddComponent<DistanceJoint2D>();
        // Each line gets its own material instance, so the later same-reference check shows the
        // bridge script copies one line's material onto another.
        line.material = new Material((Shader)null);
        go.SetActive(true);
        return line;
    }

    static MountainVillage_BridgeSpider Bridge(Spider spider)
    {
        var level = LevelSpecific.S;
        level.SceneDialogues = ScriptableObject.CreateInstance<dialogueSO>();
        foreach (string id in new[] { "spiderHello", "spider_DoneBridge", "spider_TaskDone", "spider_KickAgain" })
        {
            // Each dialogue row reads as its id followed by " line", so checks on the speech
            // bubble can match the id as a substring.
            level.SceneDialogues.list[id] = StoryRig.Row(DialExpression.HAPPY, new[] { id + " line" });
        }
        var go = new GameObject("BridgeSpider");
        go.SetActive(false);
        var bridge = go.AddComponent<MountainVillage_BridgeSpider>();
        bridge.NPC_Spider = spider;
        var treeGo = new GameObject("Tree");
        treeGo.SetActive(false);
        bridge.Tree_SpecialPlatform = treeGo.AddComponent<SpecialPlatform>();
        bridge.Tree_SpecialPlatform.collido = treeGo.AddComponent<BoxCollider2D>();
        treeGo.SetActive(true);
        bridge.Line_SpiderRope = Line("SpiderRope", 3);
        // The rope starts folded; the spider dropping shows up as this flag turning false.
        bridge.Line_SpiderRope.startFolded = true;
        bridge.Line_SpiderBridge = Line("SpiderBridge", 4);
        bridge.Line_NormalBridge = Line("NormalBridge", 4);
        bridge.Line_PanelRope = Line("PanelRope", 2);
        // The pins at x = -1 and x = 5 are where the laid bridge's ends should finish. The landing
        // point (4, 0) and the control point (2, 4) shape the jump, which lasts one second.
        bridge.Bridge_PinPos1 = AreasKit.Point("PinPos1", new Vector2(-1f, 0f));
        bridge.Bridge_PinPos2 = AreasKit.Point("PinPos2", new Vector2(5f, 0f));
        bridge.jump_LandingPos = AreasKit.Point("Landing", new Vector2(4f, 0f));
        bridge.jump_bezierPoint = AreasKit.Point("Bezier", new Vector2(2f, 4f));
        bridge.jump_Duration = 1f;
        bridge.jump_fartParticles = go.AddComponent<ParticleSystem>();
        bridge.Wrapper_Spider = new GameObject("WrapperSpider");
        bridge.Wrapper_Panel = new GameObject("WrapperPanel");
        var wobbleGo = new GameObject("Wobble");
        wobbleGo.SetActive(false);
        bridge.autoWobble = wobbleGo.AddComponent<TreeAutoWobble>();
        // Wobble starts disabled, so finding it enabled after the first frame shows that the
        // bridge script turns it on while the bridge is unrepaired.
        bridge.autoWobble.enabled = false;
        go.SetActive(true);
        return bridge;
    }

    static Spider SpiderNpc()
    {
        Spider spider = StoryRig.Npc<Spider>("Spider", 0f);
        spider.kickModule = spider.bodyTransform.gameObject.AddComponent<KickModule>();
        spider.kickModule.rb = spider.bodyRb;
        return spider;
    }

    static void Kick(Spider spider, float fromX)
    {
        // Piku is moved before each kick because the side of the kick depends on where Piku
        // stands. The kick itself always points right and is applied at the spider's body
        // position.
        LevelSpecific.S.Piku.bodyRb.position = new Vector2(fromX, 0f);
        spider.kickModule.Event_Kicked(LevelSpecific.S.Piku, spider.bodyRb.position, Vector2.right);
    }

    [Fact]
    public void AtSegmentThreeTheSpiderKickedFromItsLeftJumpsAndLaysTheBridge()
    {
        DialogueManager dialogues = StoryRig.Dialogues();
        // Story segment 3 is the stage where the bridge is still broken.
        StoryRig.Story(3);
        Spider spider = SpiderNpc();
        var bridge = Bridge(spider);
        EngineLoop.Frame();
        Assert.False(bridge.hasBeenRepaired);
        Assert.True(bridge.Line_NormalBridge.isBroken);
        Assert.True(bridge.autoWobble.enabled);
        Assert.False(spider.canTalk);

        // Landing on the tree drops the spider on its rope.
        bridge.Tree_SpecialPlatform.CheckEnter(LevelSpecific.S.Piku, bridge.Tree_SpecialPlatform.collido);
        Assert.False(bridge.Line_SpiderRope.startFolded);
        Assert.False(bridge.autoWobble.enabled);

        // Kicked from its right side: nothing.
        Kick(spider, 2f);
        Assert.False(bridge.Line_SpiderRope.isBroken);
        Assert.True(spider.kickModule.enabled);

        // From its left: the rope breaks and the spider jumps along the curve, laying the bridge.
        Kick(spider, -2f);
        Assert.True(bridge.Line_SpiderRope.isBroken);
        // During the scripted jump, kicks are disabled and the body is kinematic, and the bridge
        // segment colliders stay off until the bridge is laid.
        Assert.False(spider.kickModule.enabled);
        Assert.True(spider.bodyRb.isKinematic);
        Assert.False(bridge.Line_SpiderBridge.segments[0].collider.enabled);
        EngineLoop.Run(0.5f);
        // Halfway through the one-second jump the body is above 1.5, which shows it follows the
        // raised curve rather than a straight line to the landing point.
        Assert.True(spider.bodyRb.position.y > 1.5f);
        Assert.False(bridge.hasBeenRepaired);
        // The repair finishes within another 1.5 s. The spider ends on the landing point (4, 0),
        // and the bridge pins end on the two pin positions, compared after rounding to whole
        // numbers.
        Assert.True(StoryRig.RunUntil(() => bridge.hasBeenRepaired, 1.5f));
        Assert.Equal(4f, spider.bodyRb.position.x, 0);
        Assert.Equal(0f, spider.bodyRb.position.y, 0);
        Assert.Equal(-1f, bridge.Line_SpiderBridge.pinPoint1.position.x, 0);
        Assert.Equal(5f, bridge.Line_SpiderBridge.pinPoint2.position.x, 0);
        Assert.True(bridge.Line_SpiderBridge.segments[0].collider.enabled);
        Assert.False(spider.bodyCollider.enabled);
        Assert.True(dialogues.isPlaying);
        EngineLoop.Run(0.5f);
        // The dialogue gets half a second to show its text before the bubble is read.
        Assert.Contains("spider_DoneBridge", dialogues.speechBubble.text.text);
    }

    [Fact]
    public void AfterSegmentThreeTheBridgeIsRepairedAndTheThirdKickGetsAComplaint()
    {
        DialogueManager dialogues = StoryRig.Dialogues();
        // Segment 4 comes after the bridge event, so setup alone must produce the repaired state.
        StoryRig.Story(4);
        Spider spider = SpiderNpc();
        var bridge = Bridge(spider);
        EngineLoop.Frame();
        Assert.True(bridge.hasBeenRepaired);
        Assert.False(bridge.Line_SpiderRope.startFolded);
        Assert.False(bridge.Line_NormalBridge.isBroken);
        Assert.Same(bridge.Line_SpiderRope.material, bridge.Line_NormalBridge.material);
        Assert.True(spider.canTalk);

        // Two kicks from the left bring no dialogue, then a third from the right does, and the
        // rope stays intact throughout.
        Kick(spider, -2f);
        Kick(spider, -2f);
        Assert.False(dialogues.isPlaying);
        Kick(spider, 2f);
        Assert.True(dialogues.isPlaying);
        Assert.False(bridge.Line_SpiderRope.isBroken);
        EngineLoop.Run(0.5f);
        Assert.Contains("spider_KickAgain", dialogues.speechBubble.text.text);
    }
}
