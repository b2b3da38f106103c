/*
 * Exercises two creature components built from bare game objects: engine visibility and trigger
 * callbacks are faked with SendMessage, and time is advanced with EngineLoop. The squirrel test
 * follows one cycle. Piku startles it while it is seen, it climbs, it hides when it turns
 * invisible, and after its cooldown it is put back. The insect test checks that it rises while
 * Piku's body collider is inside its trigger and sinks again after exit, and that its detector's
 * visibility switches the component.
 */
using UnityEngine;
using Xunit;

public class WorldCreaturesTests : EngineTest
{
    // A renderer whose visibility the engine reports to the VisibilityDetector on its object.
    static VisibilityDetector Seen(Transform parent)
    {
        var go = new GameObject("mesh");
        go.transform.SetParent(parent, false);
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<VisibilityDetector>();
    }

    [Fact]
    public void SquirrelClimbsWhileSeenThenHidesAndComesBackOffScreen()
    {
        var piku = PikuIdentity(new Vector2(100f, 0f));
        var camGo = new GameObject("cam");
        camGo.AddComponent<Camera>();
        Level().PikuCam = camGo.AddComponent<PikuCamera>();

        var go = new GameObject("Squirrel");
        // The object stays inactive while every field is wired, so startup code run on activation
        // already finds its references set.
        go.SetActive(false);
        go.transform.position = new Vector3(100f, 0f, 0f);
        var squirrel = go.AddComponent<Squirrel>();
        squirrel.collido = go.AddComponent<BoxCollider2D>();
        squirrel.collido.isTrigger = true;
        squirrel.animator = go.AddComponent<Animator>();
        squirrel.bodyTransform = new GameObject("body").transform;
        squirrel.bodyTransform.SetParent(go.transform, false);
        var detector = Seen(squirrel.bodyTransform);
        squirrel.vd = squirrel.bodyTransform.gameObject.AddComponent<VisibilityDetectorGroup>();
        squirrel.renderers = new[] { detector.GetComponent<MeshRenderer>() };
        squirrel.speed = 2f;
        squirrel.cooldownDuration = 1f;
        go.SetActive(true);
        EngineLoop.Frame();

        // The squirrel is made visible first, because the test expects it to climb only while
        // seen.
        detector.gameObject.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.False(squirrel.collido.enabled);
        Assert.True(squirrel.animator.GetBool("RUN"));
        EngineLoop.Run(1f);
        // At speed 2 for 1 s the body should have climbed about 2 units, compared to one decimal
        // place.
        Assert.Equal(2f, squirrel.bodyTransform.position.y, 1);

        detector.gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Frame();
        // The height at the moment it hid is kept, so the test can show it had climbed past 1.9
        // before being reset.
        float hiddenAt = squirrel.bodyTransform.position.y;
        Assert.False(squirrel.renderers[0].enabled);
        Assert.False(squirrel.animator.GetBool("RUN"));

        // Its spot is off camera, so after the cooldown it is put back, ready to be startled again.
        EngineLoop.Run(1.2f);
        // The 1.2 s run is longer than the 1 s cooldown, so the body is back at its start height.
        Assert.Equal(0f, squirrel.bodyTransform.position.y, 3);
        Assert.True(squirrel.renderers[0].enabled);
        Assert.True(squirrel.collido.enabled);
        // Once reset, the squirrel component is disabled until something enables it again.
        Assert.False(squirrel.enabled);
        Assert.True(hiddenAt > 1.9f);
    }

    [Fact]
    public void FlyingInsectRisesOutOfPikusWayWhileItIsInside()
    {
        var piku = PikuIdentity();
        var insect = Make<FlyingInsect>();
        insect.insect = new GameObject("fly").transform;
        insect.xScale = 0f;
        insect.yScale = 0f;
        insect.vd = Seen(insect.transform);
        EngineLoop.Frame();

        insect.gameObject.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        // Six seconds inside the trigger are expected to leave the insect risen 5 units.
        EngineLoop.Run(6f);
        Assert.Equal(5f, insect.insect.position.y, 1);

        insect.gameObject.SendMessage("OnTriggerExit2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        // Another six seconds after Piku leaves bring it back down to 0.
        EngineLoop.Run(6f);
        Assert.Equal(0f, insect.insect.position.y, 1);

        // Its detector's visibility turns it off and on.
        insect.vd.gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        Assert.False(insect.enabled);
        insect.vd.gameObject.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        Assert.True(insect.enabled);
    }
}
