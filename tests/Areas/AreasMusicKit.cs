using UnityEngine;

// What the forest and HQ area scenes hold beyond AreasKit: the world music with one playing track.
public static class AreasMusicKit
{
    public static WorldMusic_Manager Music()
    {
        SoundSystem sound = GameManager.SoundSystem;
        WorldMusic_Manager music = sound.WorldMusic != null ? sound.WorldMusic : sound.gameObject.AddComponent<WorldMusic_Manager>();
        var track = new GameObject("Track");
        track.SetActive(false);
        music.Sources = new[] { track.AddComponent<WorldMusic_Source>() };
        music.Sources[0].AS = track.AddComponent<AudioSource>();
        music.Sources[0].desiredVolume = 1f;
        track.SetActive(true);
        music.Sources[0].Play(0f);
        music.Sources[0].TrueIsPlaying = true;
        sound.WorldMusic = music;
        return music;
    }
}
