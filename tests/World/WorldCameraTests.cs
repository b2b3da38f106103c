/*
 * Tests the single-player camera, which sits inside a rig transform. One test checks that the rig
 * eases toward its target plus a fixed vertical offset by a set share of the distance each step.
 * The other checks that a shake moves only the inner camera, and only when the screenshake setting
 * allows it. Both tests build the camera through the same helper, which leaves world bounds off
 * and does not jump to the target on start.
 */
using UnityEngine;
using Xunit;

public class WorldCameraTests : EngineTest
{
    /// <summary>
    /// Configured while inactive, so the camera starts with bounds off, no move on start and the
    /// given target.
    /// </summary>
    static PikuCamera_SinglePlayer Camera(Transform target)
    {
        var go = new GameObject("MainCamera");
        go.SetActive(false);
        go.transform.position = new Vector3(0f, 0f, -10f);
        go.AddComponent<Camera>();
        var cam = go.AddComponent<PikuCamera_SinglePlayer>();
        cam.useWorldBounds = false;
        cam.MoveToTargetOnStart = false;
        cam.TargetToFollow = target;
        go.SetActive(true);
        return cam;
    }

    [Fact]
    public void CameraLerpsTowardTargetPlusOffsetAt3Point5PerFixedStep()
    {
        var target = new GameObject("target").transform;
        var cam = Camera(target);
        Assert.Same(cam.camRig, cam.transform.parent);
        // The rig is the camera's parent and starts at the camera's position, (0, 0, -10), raised
        // by 2.5 on y.
        Assert.Equal(new Vector3(0f, 2.5f, -10f), cam.camRig.position);
        target.position = new Vector3(10f, 0f, 0f);

        EngineLoop.FrameDeltaTime = 0.02f;
        EngineLoop.Frame();
        // One 0.02 s step moves the rig 0.02 × 3.5 = 0.07 of the gap, so x goes from 0 to 0.7
        // while y and z stay put.
        float k = 0.02f * 3.5f;
        Assert.Equal(10f * k, cam.camRig.position.x, 3);
        Assert.Equal(2.5f, cam.camRig.position.y, 3);
        Assert.Equal(-10f, cam.camRig.position.z, 3);

        EngineLoop.Run(5f);
        // After 5 s the rig is within 0.01 of x = 10, still 2.5 above the target.
        Assert.Equal(10f, cam.camRig.position.x, 2);
        Assert.Equal(2.5f, cam.camRig.position.y, 2);
    }

    [Fact]
    public void CameraShakeMovesTheInnerCameraOnlyWhenScreenshakeIsAllowed()
    {
        var cam = Camera(null);
        var settings = Pikuniku.Persistence.Settings.S;
        // Settings.S is shared between tests, so the value is restored in finally even if an
        // assert fails.
        bool was = settings.allowScreenshake;
        try
        {
            settings.allowScreenshake = false;
            cam.Shake(1f, 2f);
            bool moved = false;
            for (int i = 0; i < 20; i++)
            {
                EngineLoop.Frame();
                moved |= cam.transform.localPosition != Vector3.zero;
            }
            // With screenshake off, 20 frames pass without the inner camera leaving its local
            // origin.
            Assert.False(moved);

            settings.allowScreenshake = true;
            // Time passes before the second shake, so the first call does not carry over into it.
            EngineLoop.Run(1.2f);
            cam.Shake(1f, 2f);
            moved = false;
            for (int i = 0; i < 20; i++)
            {
                EngineLoop.Frame();
                moved |= cam.transform.localPosition != Vector3.zero;
            }
            Assert.True(moved);
            EngineLoop.Run(1.2f);
            // 1.2 s after the shake, the inner camera is back at its local origin.
            Assert.Equal(Vector3.zero, cam.transform.localPosition);
        }
        finally
        {
            settings.allowScreenshake = was;
        }
    }
}
