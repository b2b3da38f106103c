/*
 * Checks two timed effects run by coroutines: MouthModule drives blend shape 0 down while open and
 * back to 100 when closed, and TimeStopper sets the time scale to 0 for a given span measured in
 * unscaled time and then restores it.
 */
using UnityEngine;
using Xunit;

public class MouthTests : EngineTest
{
    [Fact]
    public void OpenMouthClosesBlendShapeAt900PerSecondThroughItsCoroutine()
    {
        var go = new GameObject("mouth");
        var smr = go.AddComponent<SkinnedMeshRenderer>();
        smr.SetBlendShapeWeight(0, 100f);
        var mouth = go.AddComponent<MouthModule>();
        mouth.SMR = smr;
        mouth.Open();
        EngineLoop.Run(0.05f);
        float w = smr.GetBlendShapeWeight(0);
        // At 900 per second, 0.05 s brings the weight down by about 45; the range from 37 to 73
        // allows one frame either side.
        Assert.InRange(w, 100f - 900f * 0.07f, 100f - 900f * 0.03f);
        EngineLoop.Run(0.2f);
        // The weight stops at 0 rather than going below it.
        Assert.Equal(0f, smr.GetBlendShapeWeight(0));
        mouth.Close();
        EngineLoop.Run(0.2f);
        Assert.Equal(100f, smr.GetBlendShapeWeight(0));
    }

    [Fact]
    public void TimeStopperFreezesTimeForItsDurationInUnscaledTime()
    {
        // Awake registers the stopper as TimeStopper.S, and it stays disabled until StopTime.
        var stopper = Make<TimeStopper>();
        Assert.Same(stopper, TimeStopper.S);
        Assert.False(stopper.enabled);
        stopper.StopTime(0.2f);
        Assert.Equal(0f, Time.timeScale);
        // The stop still holds after 0.1 s though the time scale is 0, which proves it counts
        // unscaled time.
        EngineLoop.Run(0.1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(stopper.IsStopping());
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(stopper.enabled);
    }
}
