/*
 * Tests ButtonLaunchTrack. Switching its button on makes the WorldMusic_Manager fade the tracks
 * marked in ShouldPlay up and the rest down over fadeDuration, on the first press only. The five
 * sources start disabled at volume 0.5 and are placed straight into the manager's Sources array.
 */
using UnityEngine;
using Xunit;

public class LevelMusicTests : EngineTest
{
    [Fact]
    public void ButtonLaunchTrackFadesItsChosenTracksInAndTheOthersOutOnce()
    {
        LevelKit.Scene();
        var music = new GameObject("WorldMusic").AddComponent<WorldMusic_Manager>();
        GameManager.SoundSystem.WorldMusic = music;
        for (int i = 0; i < 5; i++)
        {
            var source = new GameObject("Track" + i).AddComponent<WorldMusic_Source>();
            source.AS = source.gameObject.AddComponent<AudioSource>();
            source.AS.volume = 0.5f;
            source.firstTimePlay = false;
            source.enabled = false;
            music.Sources[i] = source;
        }
        var launcher = Make<ButtonLaunchTrack>();
        launcher.button = Make<BaseButton>();
        launcher.shouldBePlaying = new BackgroundMusicSO.MusicTrack_PlaySettings();
        launcher.shouldBePlaying.ShouldPlay = new bool[] { true, false, true, false, false };
        launcher.fadeDuration = 5f;
        EngineLoop.Frame();

        // TurnIt_ON sets TrueIsPlaying and ShouldBePlaying at once, before any frame runs.
        launcher.button.TurnIt_ON();
        bool[] expected = { true, false, true, false, false };
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(expected[i], music.Sources[i].TrueIsPlaying);
            Assert.Equal(expected[i], music.Sources[i].ShouldBePlaying);
        }
        // Halfway through the 5 s fade, each volume has moved a quarter from 0.5: 0.75 for a
        // chosen track and 0.25 for another. After 5.1 s the volumes are at 1 or 0 and the sources
        // have disabled themselves.
        EngineLoop.Run(2.5f);
        Assert.Equal(0.75f, music.Sources[0].AS.volume, 2);
        Assert.Equal(0.25f, music.Sources[1].AS.volume, 2);
        EngineLoop.Run(2.6f);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(expected[i] ? 1f : 0f, music.Sources[i].AS.volume);
            Assert.False(music.Sources[i].enabled);
        }

        // One time only: a second press changes nothing.
        music.StopTrack(0, 0f);
        launcher.button.TurnIt_OFF();
        launcher.button.TurnIt_ON();
        Assert.False(music.Sources[0].TrueIsPlaying);
        Assert.Equal(0f, music.Sources[0].AS.volume);
    }
}
