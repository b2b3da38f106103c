using UnityEngine;
using Xunit;

public class StoryMountainVillageTests : EngineTest
{
    [Fact]
    public void TempleDoorRisesOnceTheHatIsCaughtAndOnlyThenOpens()
    {
        StoryRig.Dialogues();
        Make<PlayerManager>();
        var holder = new GameObject("Props");
        holder.SetActive(false);
        var go = new GameObject("TempleEnd");
        go.SetActive(false);
        Event_MountainTemple_End ev = go.AddComponent<Event_MountainTemple_End>();
        ev.hatCatch = holder.AddComponent<HatCatch>();
        ev.Door_script = holder.AddComponent<Door>();
        ev.Door_script.actionModule = holder.AddComponent<ActionModule>();
        ev.Door_Rb = new GameObject("Door").AddComponent<Rigidbody2D>();
        ev.Door_Rb.gravityScale = 0f;
        ev.Door_HiddenPos = new GameObject("Hidden").transform;
        ev.Door_HiddenPos.position = new Vector3(0f, -5f, 0f);
        ev.Door_ShowPos = new GameObject("Shown").transform;
        ev.Door_ShowPos.position = new Vector3(0f, 0f, 0f);
        ev.doorParticles = ev.Door_Rb.gameObject.AddComponent<ParticleSystem>();
        go.SetActive(true);

        EngineLoop.Run(0.5f);
        Assert.Equal(-5f, ev.Door_Rb.position.y);
        Assert.False(ev.Door_script.actionModule.enabled);

        ev.hatCatch.HasBeenCollected = true;
        EngineLoop.Run(1f + 1.25f);
        Assert.InRange(ev.Door_Rb.position.y, -3.2f, -1.8f);
        Assert.False(ev.Door_script.actionModule.enabled);
        EngineLoop.Run(2f);
        Assert.Equal(0f, ev.Door_Rb.position.y);
        Assert.True(ev.Door_script.actionModule.enabled);
        Assert.True(ev.IsDone());
    }
}
