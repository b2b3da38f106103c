/*
 * Drives a set of layered music sources from a BackgroundMusicSO. SetAsset loads one track per
 * source, then SetSettings picks which layers are audible for a story segment and fades each
 * source in or out. Pause and Resume fade every source, while TrueIsPlaying remembers which layers
 * to bring back.
 */
using UnityEngine;

public class WorldMusic_Manager : MonoBehaviour
{
    public WorldMusic_Source[] Sources = new WorldMusic_Source[5];
    public BackgroundMusicSO CurrentMusic;
    private int CurrentSettings;
    public bool isPaused;

    public void SetAsset(BackgroundMusicSO asset, bool AutoPlay = true)
    {
        // A null asset only silences every source at once; CurrentMusic keeps its previous value.
        if (asset == null)
        {
            for (int a = 0; a < Sources.Length; a++)
            {
                Sources[a].Stop(0f);
            }
            return;
        }

        CurrentMusic = asset;

        // Tracks must have at least as many entries as Sources.
        for (int a = 0; a < Sources.Length; a++)
        {
            Sources[a].AS.Stop();
            Sources[a].AS.clip = CurrentMusic.Tracks[a].Track;
            Sources[a].AS.volume = Sources[a].desiredVolume = CurrentMusic.Tracks[a].Volume;
            Sources[a].AS.panStereo = CurrentMusic.Tracks[a].Pan;
            Sources[a].ShouldBeSync = CurrentMusic.Tracks[a].ShouldBeInSync;
            Sources[a].firstTimePlay = true;
            Sources[a].ShouldBePlaying = false;
            Sources[a].TrueIsPlaying = false;
        }
        // Without a story manager, the segment is taken as 0.
        SetSettings(MainStory_Manager.S == null ? 0 : MainStory_Manager.S.CurrentSegment);
    }

    public void Pause(float fadeDuration = 5f)
    {
        for (int a = 0; a < Sources.Length; a++)
        {
            Sources[a].Stop(fadeDuration);
        }

        isPaused = true;
    }

    public void Resume(float fadeDuration = 5f)
    {
        for (int a = 0; a < Sources.Length; a++)
        {
            // Pause leaves TrueIsPlaying untouched, so only layers that were on come back.
            if (Sources[a].TrueIsPlaying)
                Sources[a].Play(fadeDuration);
        }

        isPaused = false;
    }

    public void SetSettings(int NewIndex)
    {
        if (CurrentMusic == null)
        {
            return;
        }
        CurrentSettings = GetBestSettings(NewIndex);

        for (int a = 0; a < Sources.Length; a++)
        {
            if (CurrentMusic.Settings[CurrentSettings].ShouldPlay[a])
            {
                Sources[a].Play(CurrentMusic.Settings[CurrentSettings].fadeDuration);
                Sources[a].TrueIsPlaying = true;
            }
            else
            {
                Sources[a].TrueIsPlaying = false;
                // Synced layers are kept playing, muted if they were not meant to be heard, so
                // their playback position stays aligned with the others. The source's Stop then
                // fades them without halting them.
                if (CurrentMusic.Tracks[a].ShouldBeInSync)
                {
                    if (!Sources[a].AS.isPlaying)
                    {
                        Sources[a].AS.Play();
                    }
                    if (!Sources[a].ShouldBePlaying)
                    {
                        Sources[a].AS.volume = 0;
                    }
                }
                Sources[a].Stop(CurrentMusic.Settings[CurrentSettings].fadeDuration);
            }
        }
    }

    private int GetBestSettings(int NewIndex)
    {
        if (CurrentMusic == null)
        {
            return 0;
        }

        if (CurrentMusic.Settings.Count == 1)
        {
            return 0;
        }

        // Settings are expected in ascending When order. The scan keeps the last entry whose When
        // is at or below NewIndex and stops at the first one above. With When values 0, 3, 7 and
        // index 5 it returns 1; if even the first entry exceeds the index, it returns 0.
        int Best = 0;
        for (int a = 0; a < CurrentMusic.Settings.Count; a++)
        {
            if (CurrentMusic.Settings[a].When <= NewIndex)
            {
                Best = a;
            }
            else
            {
                break;
            }
        }
        return Best;
    }

    public void PlayTrack(int TrackIndex, float fadeDuration = 5f)
    {
        // Marks the layer so a later Resume restores it.
        Sources[TrackIndex].TrueIsPlaying = true;
        Sources[TrackIndex].Play(fadeDuration);
    }

    public void StopTrack(int TrackIndex = 0, float fadeDuration = 5f)
    {
        Sources[TrackIndex].TrueIsPlaying = false;
        Sources[TrackIndex].Stop(fadeDuration);
    }
}
