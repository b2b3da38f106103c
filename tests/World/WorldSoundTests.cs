using UnityEngine;
using Xunit;

public class WorldSoundTests : EngineTest
{
    // A sound system with one pooled world voice, and a story camera of half-height 5 and aspect 1 centred on the origin.
    static SoundSystem Rig(out SoundSystem_SFXPlayer voice)
    {
        var sound = new GameObject("SoundSystem").AddComponent<SoundSystem>();
        sound.worldSFX = new GameObject("WorldSFX");
        voice = sound.worldSFX.AddComponent<SoundSystem_SFXPlayer>();
        voice.audioSource = sound.worldSFX.AddComponent<AudioSource>();
        sound.SFXPlayers_World = new[] { voice };

        var camGo = new GameObject("MainCamera");
        camGo.transform.position = new Vector3(0f, 0f, -10f);
        var cam = camGo.AddComponent<Camera>();
        cam.aspect = 1f;
        var level = new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        level.PikuCam = camGo.AddComponent<PikuCamera>();
        level.PikuCam.useWorldBounds = false;
        return sound;
    }

    static SFX Clip(float seconds)
    {
        return new SFX(AudioClip.Create("hit", (int)(44100 * seconds), 1, 44100, false), false, Vector2.one, 0.5f);
    }

    [Fact]
    public void WorldSfxOnScreenTakesAFreeVoiceWithFalloffAndPan()
    {
        var sound = Rig(out var voice);
        Assert.Same(sound, GameManager.SoundSystem);

        // Viewport (0.9, 0.5): squared distance 0.16 from centre, between 0.3² and 0.7².
        var played = sound.PlayW_SFX(Clip(1f), new Vector2(4f, 0f));
        Assert.Same(voice, played);
        Assert.True(voice.isPlaying);
        Assert.Equal(0.5f * (1f - (0.16f - 0.09f) / 0.4f), voice.audioSource.volume, 3);
        Assert.Equal(0.8f * 0.7f, voice.audioSource.panStereo, 3);

        // The only pooled voice is busy: a second sound gets a new fallback voice on the world object.
        var second = sound.PlayW_SFX(Clip(1f), Vector2.zero);
        Assert.NotSame(voice, second);
        Assert.Same(sound.worldSFX, second.gameObject);
        Assert.Equal(0.5f, second.audioSource.volume, 3);
        Assert.Equal(0f, second.audioSource.panStereo, 3);

        // Once the clip's length has passed the pooled voice is free again.
        EngineLoop.Run(1.1f);
        Assert.False(voice.isPlaying);
        Assert.Same(voice, sound.GetFirstAvailableSFXPlayer_World());
    }

    [Fact]
    public void WorldSfxOffScreenIsCulledAndAMissingClipPlaysNothing()
    {
        var sound = Rig(out var voice);
        sound.PlayW_SFX(Clip(1f), new Vector2(20f, 0f));
        Assert.False(voice.isPlaying);
        Assert.False(voice.audioSource.isPlaying);

        sound.PlayW_SFX(new SFX(null, false, Vector2.one, 1f), Vector2.zero);
        Assert.False(voice.isPlaying);
    }

    [Fact]
    public void ALoopPlayedWithoutFadeAfterAFadeOutIsHeardAtFullVolume()
    {
        Rig(out _);
        var go = new GameObject("Loop");
        go.SetActive(false);
        var loop = go.AddComponent<LoopingAudioSource>();
        loop.audioSource = go.AddComponent<AudioSource>();
        loop.vd = go.AddComponent<VisibilityDetector>();
        loop.shouldFadeOnPlay = true;
        go.SetActive(true);

        loop.Play();
        EngineLoop.Run(1f);
        Assert.Equal(1f, loop.audioSource.volume, 3);
        loop.Stop();
        EngineLoop.Run(1f);
        Assert.False(loop.enabled);

        // Without a fade the loop starts at once at its full level.
        loop.Play(true);
        Assert.Equal(1f, loop.audioSource.volume, 3);
        EngineLoop.Frame();
        Assert.Equal(1f, loop.audioSource.volume, 3);
    }
}
