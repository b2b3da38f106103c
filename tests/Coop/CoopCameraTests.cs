using UnityEngine;
using Xunit;

// The shared co-op camera: it frames both players, grows to fit them (never below its start size)
// and gives way to a registered camera bound.
public class CoopCameraTests : EngineTest
{
    [Fact]
    public void CameraFramesBothPlayersGrowsToFitThemAndFollowsCamBounds()
    {
        LevelKit.Scene();
        var first = new GameObject("Piku").transform;
        var second = new GameObject("Niku").transform;
        second.position = new Vector3(40f, 0f, 0f);
        var go = new GameObject("CoopCamera");
        go.SetActive(false);
        var camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 9f;
        var coopCam = go.AddComponent<PikuCamera_Multiplayer>();
        coopCam.useWorldBounds = false;
        coopCam.TargetToFollow = first;
        coopCam.TargetToFollow_2nd = second;
        go.SetActive(true);

        // Players 40 apart: the view moves to their middle and widens to 25 on each side plus margin.
        EngineLoop.Run(4f);
        Assert.Equal(20f, coopCam.camRig.position.x, 1);
        // The camera's offset (0, 2.5) is added once to the players' middle, not twice.
        Assert.Equal(2.5f, coopCam.camRig.position.y, 1);
        Assert.Equal(25f * Screen.height / Screen.width, camera.orthographicSize, 1);

        // Side by side: back to the start size, not smaller.
        second.position = new Vector3(2f, 0f, 0f);
        EngineLoop.Run(4f);
        Assert.Equal(1f, coopCam.camRig.position.x, 1);
        Assert.Equal(9f, camera.orthographicSize, 1);

        // A camera bound holds the view on itself whatever the players do.
        var bounds = Make<CamBounds>();
        bounds.ForScriptOnly = true;
        bounds.transform.position = new Vector3(100f, 0f, 0f);
        bounds.size = new Vector2(20f, 24f);
        coopCam.RegisterCamBounds(bounds);
        EngineLoop.Run(8f);
        Assert.Equal(100f, coopCam.camRig.position.x, 1);
        Assert.Equal(12f, camera.orthographicSize, 1);
    }
}
