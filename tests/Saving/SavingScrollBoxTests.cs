/*
 * Tests a ScrollBox_Manager puzzle of two kickable boxes, each stepping through three materials
 * every 0.5 s. A kick toggles a box's isActivated lock on its current ScrollIndex. Only when every
 * box is locked on targetIndex 2 does the manager raise Event_ON, set isOn and disable itself. The
 * manager is built inactive so its materials, target and box list are set before it wakes.
 */
using UnityEngine;
using Xunit;

public class SavingScrollBoxTests : SaveTest
{
    // The boxes cycle their materials every 0.5 s; a kick locks a box, and all boxes locked on
    // the target turn the gadget on. A box locked elsewhere keeps it off until kicked free again.
    [Fact]
    public void ScrollBoxesCycleLockAndResolve()
    {
        var piku = PikuIdentity();
        var materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
        var managerGo = new GameObject("ScrollBoxes");
        managerGo.SetActive(false);
        var manager = managerGo.AddComponent<ScrollBox_Manager>();
        manager.materials = materials;
        manager.targetIndex = 2;
        manager.boxes = new ScrollBox_Box[2];
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("Box" + i);
            var box = go.AddComponent<ScrollBox_Box>();
            box.meshRenderer = go.AddComponent<MeshRenderer>();
            box.boxTransform = go.transform;
            box.rb = go.AddComponent<Rigidbody2D>();
            box.rb.bodyType = RigidbodyType2D.Kinematic;
            box.particles = go.AddComponent<ParticleSystem>();
            box.km = go.AddComponent<KickModule>();
            box.jumpCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            manager.boxes[i] = box;
        }
        bool turnedOn = false;
        // Event_ON passes one argument, which is ignored here; the flag only records that the
        // manager fired.
        manager.Event_ON += instant => turnedOn = true;
        managerGo.SetActive(true);
        EngineLoop.Frame();

        var first = manager.boxes[0];
        // The start index is read rather than assumed, since the test does not fix where the cycle
        // begins. After 0.51 s it has moved on by one; for example, start 2 gives (2 + 1) % 3 = 0.
        int start = first.ScrollIndex;
        Assert.Same(materials[start], first.meshRenderer.sharedMaterial);
        EngineLoop.Run(0.51f);
        Assert.Equal((start + 1) % 3, first.ScrollIndex);
        Assert.Same(materials[first.ScrollIndex], first.meshRenderer.sharedMaterial);

        // Lock each box on the target as it comes round.
        for (int i = 0; i < 2; i++)
        {
            var box = manager.boxes[i];
            // Frames are stepped until the box shows the wanted index, capped at 200 so a box that
            // never gets there fails the asserts instead of hanging. Box 0 is locked on 1, which
            // is off target, and box 1 on 2.
            for (int f = 0; f < 200 && box.ScrollIndex != (i == 0 ? 1 : 2); f++)
            {
                EngineLoop.Frame();
            }
            box.OnKick(piku, Vector2.zero, Vector2.up);
            Assert.True(box.isActivated);
            EngineLoop.Run(0.5f);
        }
        // A locked box stops cycling, so box 0 still shows 1 after the waits. With one box off
        // target, the event has not fired.
        Assert.Equal(1, first.ScrollIndex);
        Assert.False(turnedOn);

        // Kicking a locked box frees it. It cycles again until it reaches 2, and locking it there
        // completes the set, fires the event and disables the manager.
        first.OnKick(piku, Vector2.zero, Vector2.up);
        Assert.False(first.isActivated);
        for (int f = 0; f < 200 && first.ScrollIndex != 2; f++)
        {
            EngineLoop.Frame();
        }
        first.OnKick(piku, Vector2.zero, Vector2.up);
        Assert.True(turnedOn);
        Assert.True(manager.isOn);
        Assert.False(manager.enabled);
    }
}
