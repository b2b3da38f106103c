/*
 * Drives two toasts that chase Piku. A touch kills Piku, and the toasts are hidden until Piku
 * revives at the respawn point, then chase again. The manager gets Piku, a respawn point and a
 * wrapper per toast pairing it with its spawn point. The test then steps the engine loop and
 * checks the manager's CurrentState as it runs from KILL_COOLDOWN to WAITING_FOR_RESPAWN to
 * FOLLOWING. Stop at the end disables both the manager and the toasts.
 */
using UnityEngine;
using Xunit;

public class AreasToastTests : EngineTest
{
    [Fact]
    public void AToastTouchingPikuKillsItAndTheToastsComeBackOnceItRevives()
    {
        LevelSpecific level = AreasKit.Scene();
        Piku piku = level.Piku;
        var manager = Make<FollowToast_Manager>();
        manager.piku = piku;
        manager.PikuRespawnPosition = AreasKit.Point("Respawn", new Vector2(-4f, 3f));
        manager.toasts = new FollowToast_Manager.FollowToastWrapper[2];
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("Toast" + i);
            // The object stays inactive while its components are wired, so their Awake and
            // OnEnable run only at SetActive(true), with every field already filled.
            go.SetActive(false);
            var toast = go.AddComponent<FollowToast>();
            toast.rb = go.AddComponent<Rigidbody2D>();
            toast.rb.bodyType = RigidbodyType2D.Kinematic;
            toast.collido = go.AddComponent<CircleCollider2D>();
            toast.meshTransform = go.transform;
            toast.meshRenderer = go.AddComponent<MeshRenderer>();
            toast.colwpik = go.AddComponent<CollisionWithPiku>();
            toast.target = piku.bodyRb;
            // The toast starts disabled so that the manager's Launch is what enables it, which the
            // assertion after Launch checks.
            toast.enabled = false;
            go.SetActive(true);
            manager.toasts[i] = new FollowToast_Manager.FollowToastWrapper { toast = toast, spawn = AreasKit.Point("Spawn" + i, new Vector2(10f + i, 5f)) };
        }
        // One frame lets the new components run Start before Launch.
        EngineLoop.Frame();

        manager.Launch();
        FollowToast first = manager.toasts[0].toast;
        Assert.True(first.enabled);
        EngineLoop.Run(0.5f);
        // After half a second the first toast must be nearer Piku than its spawn point at (10, 5)
        // is, proving it moves toward its target.
        Assert.True(Vector2.Distance(first.rb.position, piku.bodyRb.position) < Vector2.Distance(new Vector2(10f, 5f), piku.bodyRb.position));

        // Something else touching a toast does nothing.
        var crate = new GameObject("Crate").AddComponent<BoxCollider2D>();
        // A collision from a collider that is not Piku's body must not kill him.
        first.SendMessage("OnCollisionEnter2D", new Collision2D(crate, first.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.False(piku.isDead);

        first.SendMessage("OnCollisionEnter2D", new Collision2D(piku.bodyCollider, first.collido, Vector2.zero), SendMessageOptions.DontRequireReceiver);
        Assert.True(piku.isDead);
        Assert.Equal(FollowToast_Manager.FToastStates.KILL_COOLDOWN, manager.CurrentState);
        // RunUntil steps frames until the condition holds or two seconds pass, and returns false
        // on timeout.
        Assert.True(StoryRig.RunUntil(() => manager.CurrentState == FollowToast_Manager.FToastStates.WAITING_FOR_RESPAWN, 2f));
        Assert.True(piku.isDead);
        Assert.False(first.enabled);
        Assert.False(first.meshRenderer.enabled);

        Assert.True(StoryRig.RunUntil(() => !piku.isDead, 6f));
        // Revival must place Piku within 4 units of the respawn point at (-4, 3) that was given to
        // the manager.
        Assert.True(Vector2.Distance(new Vector2(-4f, 3f), piku.bodyRb.position) < 4f);
        // One more frame lets the manager see the revival and return to FOLLOWING.
        EngineLoop.Frame();
        Assert.Equal(FollowToast_Manager.FToastStates.FOLLOWING, manager.CurrentState);
        Assert.True(first.enabled);
        Assert.True(first.collido.enabled);

        manager.Stop();
        Assert.False(first.enabled);
        Assert.False(manager.enabled);
    }
}
