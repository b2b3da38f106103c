/*
 * Places villagers 40 units from a camera set at the origin and checks when they fall asleep, what
 * sleeping switches off, and at what camera distance a sleeper wakes again.
 */
using UnityEngine;
using Xunit;

public class CharactersSleepTests : EngineTest
{
    [Fact]
    public void OffScreenVillagerFallsAsleepAndWakesWhenTheCameraComesNear()
    {
        PikuRig.Ground();
        var villager = PikuRig.Villager(40f);
        PikuCamera cam = LevelSpecific.S.PikuCam;
        cam.isManual = true;
        cam.camRig.position = new Vector3(0f, 0f, -10f);
        EngineLoop.Run(0.2f);

        Assert.True(villager.isSleeping);
        // Sleeping turns off the villager script, its physics body and its collider.
        Assert.False(villager.enabled);
        Assert.False(villager.bodyRb.simulated);
        Assert.False(villager.bodyCollider.enabled);
        Assert.True(SleepersManager.S.enabled);

        // The wake distance is the camera's circle radius plus 6.5. The camera goes one unit
        // outside it, where the villager must stay asleep, then one unit inside.
        float wakeDistance = cam.maxCircleRadius + 6.5f;
        cam.camRig.position = new Vector3(villager.bodyTransform.position.x - wakeDistance - 1f, 0f, -10f);
        EngineLoop.Run(0.3f);
        Assert.True(villager.isSleeping);

        cam.camRig.position = new Vector3(villager.bodyTransform.position.x - wakeDistance + 1f, 0f, -10f);
        EngineLoop.Run(0.15f);
        Assert.False(villager.isSleeping);
        Assert.True(villager.enabled);
        Assert.True(villager.bodyRb.simulated);
        Assert.True(villager.bodyCollider.enabled);
        EngineLoop.Run(0.5f);
        Assert.False(villager.isSleeping);
        Assert.Equal(NPC.movementEnum.Walk, villager.state_Movement);
    }

    [Fact]
    public void VisibleOrSleeplessVillagerStaysAwakeFarFromTheCamera()
    {
        PikuRig.Ground();
        var seen = PikuRig.Villager(40f);
        // A visible renderer alone keeps this villager awake, as canSleep false does for the one
        // at -40.
        seen.bodyRenderer.isVisible = true;
        var sleepless = PikuRig.Villager(-40f);
        sleepless.canSleep = false;
        LevelSpecific.S.PikuCam.camRig.position = new Vector3(0f, 0f, -10f);
        EngineLoop.Run(0.3f);
        Assert.False(seen.isSleeping);
        Assert.False(sleepless.isSleeping);
    }
}
