/*
 * Checks the branch's bend-and-launch cycle. Landing on the branch starts it bending toward a
 * target rotation between -15 and -10. The swing then throws Piku upward at about the take-off
 * speed for a 3-unit rise. After Piku leaves, the branch returns to zero rotation and disables
 * itself.
 */
using UnityEngine;
using Xunit;

public class AreasSwingingBranchTests : EngineTest
{
    [Fact]
    public void PikuLandingOnTheBranchBendsItThenTheSwingLaunchesPikuAndTheBranchSettles()
    {
        LevelSpecific level = AreasKit.Scene();
        Piku piku = level.Piku;
        var go = new GameObject("Branch");
        go.SetActive(false);
        var branch = go.AddComponent<Forest_SwingingBranch>();
        branch.rb = go.AddComponent<Rigidbody2D>();
        branch.rb.bodyType = RigidbodyType2D.Kinematic;
        branch.sp = go.AddComponent<SpecialPlatform>();
        branch.sp.collido = go.AddComponent<BoxCollider2D>();
        branch.BendCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        branch.jumpForce = 3f;
        go.SetActive(true);
        EngineLoop.Run(0.5f);
        // Half a second first lets Piku settle, so its vertical speed is near zero before the
        // landing.
        Assert.True(piku.bodyRb.velocity.y > -1f && piku.bodyRb.velocity.y < 1f);

        branch.sp.CheckEnter(piku, branch.sp.collido);
        Assert.True(branch.isBending);
        Assert.True(branch.isPikuOnIt);
        EngineLoop.Run(0.2f);
        Assert.InRange(branch.TargetRotation, -15f, -10f);
        Assert.True(branch.rb.rotation < -0.5f);

        Assert.True(StoryRig.RunUntil(() => piku.bodyRb.velocity.y > 4f, 0.5f));
        Assert.False(branch.isBending);
        // sqrt(2 × 9.81 × 3) is about 7.67, the take-off speed for a 3-unit rise, so the allowed
        // range runs from about 6.14 to 9.21.
        Assert.InRange(piku.bodyRb.velocity.y, 0.8f * Mathf.Sqrt(2f * 9.81f * 3f), 1.2f * Mathf.Sqrt(2f * 9.81f * 3f));

        branch.sp.CheckExit(piku, branch.sp.collido);
        // The branch disables itself once it has settled, which must happen within three seconds.
        Assert.True(StoryRig.RunUntil(() => !branch.enabled, 3f));
        Assert.Equal(0f, branch.rb.rotation);
    }
}
