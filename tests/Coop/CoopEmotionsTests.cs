using Rewired;
using UnityEngine;
using Xunit;

// Co-op emotes: each player's own pad plays an angry (btn 27) or happy (btn 26) emote over its Piku,
// at most one every 0.3 s, and only while that Piku is under player control.
public class CoopEmotionsTests : EngineTest
{
    static COOP_Emotions.EmotionsWrapper Wrapper(string name)
    {
        var wrapper = new COOP_Emotions.EmotionsWrapper();
        wrapper.wrapper = new GameObject(name).transform;
        wrapper.particles_emotion1 = new GameObject("Angry").AddComponent<ParticleSystem>();
        wrapper.particles_emotion2 = new GameObject("Happy").AddComponent<ParticleSystem>();
        wrapper.particles_arrow = new GameObject("Arrow").AddComponent<ParticleSystem>();
        wrapper.transform_arrow = wrapper.particles_arrow.transform;
        return wrapper;
    }

    static void Press(int player, int button)
    {
        ReInput.players.GetPlayer(player).SetButton(button, true);
        EngineLoop.Frame();
        ReInput.players.GetPlayer(player).SetButton(button, false);
    }

    [Fact]
    public void EachPadEmotesOverItsOwnPikuWithACooldownAndOnlyUnderPlayerControl()
    {
        Piku piku = PikuRig.Build(0f);
        Piku niku = PikuRig.Legged<Piku>("Niku", new Vector2(3f, PikuRig.GroundTop + 1.6f), "Player");
        niku.PlayerID = 1;
        niku.behaviourState = NPC.behaviourEnum.PlayerInput;
        LevelSpecific.S.Niku = niku;
        var emotions = Make<COOP_Emotions>();
        emotions.emotions_Piku = Wrapper("PikuEmotes");
        emotions.emotions_Niku = Wrapper("NikuEmotes");
        EngineLoop.Run(0.5f);
        Assert.Equal(piku.transform, emotions.emotions_Piku.wrapper.parent);
        Assert.Equal(niku.transform, emotions.emotions_Niku.wrapper.parent);

        // Player 2's angry emote, then its happy one within 0.3 s is dropped.
        Press(1, 27);
        Assert.True(emotions.emotions_Niku.particles_emotion1.isPlaying);
        Assert.False(emotions.emotions_Piku.particles_emotion1.isPlaying);
        Press(1, 26);
        Assert.False(emotions.emotions_Niku.particles_emotion2.isPlaying);
        EngineLoop.Run(0.3f);
        Press(1, 26);
        Assert.True(emotions.emotions_Niku.particles_emotion2.isPlaying);

        // Player 1's Piku held by a script: no emote.
        piku.BehaviorStart_StickTo(direction.right);
        Press(0, 26);
        Assert.False(emotions.emotions_Piku.particles_emotion2.isPlaying);
        piku.PlayerInput();
        Press(0, 26);
        Assert.True(emotions.emotions_Piku.particles_emotion2.isPlaying);
    }
}
