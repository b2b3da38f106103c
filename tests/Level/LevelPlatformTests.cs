/*
 * Tests RbFollowPath moving a rigidbody along a two-point PathBase from (0,0) to (4,0) over 4 s,
 * shifted by its offset. Each mode is covered: PINGPONG, ONCE and LOOP. MakeFollower calls
 * PutRbOnStart before any stepping, so the body begins at the path start plus the offset.
 */
using UnityEngine;
using Xunit;

public class LevelPlatformTests : EngineTest
{
    static RbFollowPath MakeFollower(RbFollowPath.PathModeEnum mode)
    {
        var path = Make<PathBase>();
        path.points = new Vector3[] { Vector3.zero, new Vector3(4f, 0f, 0f) };
        var follow = Make<RbFollowPath>();
        follow.rb = follow.gameObject.AddComponent<Rigidbody2D>();
        follow.rb.gravityScale = 0f;
        follow.path = path;
        follow.duration = 4f;
        follow.offset = new Vector2(0f, 1f);
        follow.followMode = mode;
        follow.PutRbOnStart();
        return follow;
    }

    [Fact]
    public void RbFollowPathDrivesItsBodyAlongThePathOverItsDurationAndPingPongs()
    {
        var follow = MakeFollower(RbFollowPath.PathModeEnum.PINGPONG);
        Assert.Equal(new Vector2(0f, 1f), follow.rb.position);
        // Four units in 4 s is 1 unit per second: after 1 s, Progress is 0.25, x ≈ 1 and y stays
        // at the offset of 1.
        EngineLoop.Run(1f);
        Assert.Equal(0.25f, follow.Progress, 3);
        Assert.Equal(1f, follow.rb.velocity.x, 2);
        Assert.Equal(1f, follow.rb.position.x, 1);
        Assert.Equal(1f, follow.rb.position.y, 4);
        // At 4.5 s the body has passed the end at 4 s and is heading back at −1 per second, near x
        // 3.5.
        EngineLoop.Run(3.5f);
        Assert.False(follow.goingForward);
        Assert.Equal(-1f, follow.rb.velocity.x, 2);
        Assert.InRange(follow.rb.position.x, 3.3f, 3.7f);
    }

    [Fact]
    public void RbFollowPathOnceStopsAtTheEndAndLoopJumpsBackToTheStart()
    {
        var once = MakeFollower(RbFollowPath.PathModeEnum.ONCE);
        once.offset = Vector2.zero;
        // After the offset is zeroed, PutRbOnStart places the body again, now at (0,0).
        once.PutRbOnStart();
        // ONCE ends after 4 s: the follower disables itself and zeroes the velocity. A further
        // frame confirms the body rests at x 4.
        EngineLoop.Run(4.2f);
        Assert.False(once.enabled);
        Assert.Equal(Vector2.zero, once.rb.velocity);
        EngineLoop.Frame();
        Assert.Equal(4f, once.rb.position.x, 2);

        EngineLoop.Reset();
        var loop = MakeFollower(RbFollowPath.PathModeEnum.LOOP);
        // LOOP has wrapped by 4.05 s: Progress is back near 0 and x near the start, still going
        // forward.
        EngineLoop.Run(4.05f);
        Assert.True(loop.goingForward);
        Assert.InRange(loop.Progress, 0f, 0.02f);
        Assert.InRange(loop.rb.position.x, 0f, 0.1f);
    }
}
