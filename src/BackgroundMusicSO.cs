/*
 * Holds up to five music tracks, each with volume, pan, a play-on-start flag and a sync flag,
 * along with a list of play settings keyed by a story index. GetSettings returns the last setting
 * whose When is at or below the given index. When the list is empty it returns a built-in default
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Music_NAME", menuName = "Audio/BackgroundMusic", order = 1)]
public class BackgroundMusicSO : ScriptableObject
{
    [Serializable]
    public class MusicTrack
    {
        public AudioClip Track;
        public bool ShouldPlayOnStart;
        public float Volume = 1;
        public float Pan;
        public bool ShouldBeInSync;
    }

    [Serializable]
    public class MusicTrack_PlaySettings
    {
        public int When;
        public bool[] ShouldPlay = { true, false, false, false, false }; //5 max !
        public float fadeDuration = 5;
    }

    public int BPM = 120;
    public MusicTrack[] Tracks = new MusicTrack[5];
    public List<MusicTrack_PlaySettings> Settings = new List<MusicTrack_PlaySettings>();
    private MusicTrack_PlaySettings DefaultSettings = new MusicTrack_PlaySettings();

    public MusicTrack_PlaySettings GetSettings(int StoryIndex)
    {
        if (Settings.Count == 0)
            return DefaultSettings;

        if (Settings.Count == 1)
            return Settings[0];

        int selectedSetting = 0;

        // The scan stops at the first entry whose When is above StoryIndex, so it relies on
        // ascending When order. With When values 0, 3 and 7 and StoryIndex 5, it stops at index 2
        // and returns the When=3 entry. An index below the first When still returns entry 0.
        for (int i = 0; i < Settings.Count; i++)
        {
            if (StoryIndex < Settings[i].When)
            {
                break;
            }

            selectedSetting = i;
        }

        return Settings[selectedSetting];
    }
}
