/*
 * Tests that a Flower bends its stem away from Piku on touch and returns upright after its
 * duration. The bend angle is scaled by Piku's speed against maxSpeed, up to maxAngle. MaxTipX
 * steps one frame at a time and keeps the tip's x with the largest magnitude, sign included.
 */
using UnityEngine;
using Xunit;

public class LevelPlantTests : EngineTest
{
    static Flower MakeFlower()
    {
        var flower = Make<Flower>();
        // The flower starts disabled; the trigger enter is what enables it.
        flower.enabled = false;
        flower.transform.position = new Vector3(1f, 0f, 0f);
        flower.lineRenderer = flower.gameObject.AddComponent<LineRenderer>();
        flower.topObject = new GameObject("Top").transform;
        flower.topObject.SetParent(flower.transform, false);
        flower.maxAngle = 20f;
        flower.height = 3f;
        flower.bendHeight = 0.5f;
        flower.waveCount = 5;
        flower.duration = 10f;
        return flower;
    }

    static float MaxTipX(Flower flower, float seconds)
    {
        float max = 0f;
        for (float t = 0f; t < seconds; t += EngineLoop.FrameDeltaTime)
        {
            EngineLoop.Frame();
            if (Mathf.Abs(flower.topObject.localPosition.x) > Mathf.Abs(max))
            {
                max = flower.topObject.localPosition.x;
            }
        }
        return max;
    }

    [Fact]
    public void FlowerBendsAwayFromPikuPassingAtFullSpeedByUpToMaxAngle()
    {
        var flower = MakeFlower();
        // Piku at x 0 is left of the flower at x 1 and moves right at full speed, so the tip bends
        // toward +x.
        var piku = PikuIdentity(new Vector2(0f, 0.5f));
        piku.bodyRb.velocity = new Vector2(piku.maxSpeed, 0f);
        flower.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(flower.enabled);

        // The bend peaks where sin(5πf)(1 − f) is largest (f ≈ 0.097, 0.904): just under sin 20° · 1.5 = 0.51.
        float max = MaxTipX(flower, 1f);
        Assert.InRange(max, 0.44f, Mathf.Sin(20f * Mathf.Deg2Rad) * 1.5f);
        // While bending, a second touch does not restart it.
        flower.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        // The extra 9.5 s takes the total past the duration of 10. The flower disables itself with
        // the tip back at (0, 3), its height.
        EngineLoop.Run(9.5f);
        Assert.False(flower.enabled);
        Assert.Equal(0f, flower.topObject.localPosition.x, 4);
        Assert.Equal(3f, flower.topObject.localPosition.y, 4);

        // From the right at half speed: the other way, half the angle.
        flower.transform.position = new Vector3(-1f, 0f, 0f);
        // Piku now moves left at half speed with the flower at x −1. The peak is bounded by −sin
        // 10° · 1.5 ≈ −0.26, and must reach −0.22, half the first run's lower bound of 0.44.
        piku.bodyRb.velocity = new Vector2(-piku.maxSpeed / 2f, 0f);
        flower.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        float back = MaxTipX(flower, 1f);
        Assert.InRange(back, -Mathf.Sin(10f * Mathf.Deg2Rad) * 1.5f, -0.22f);
    }
}
