/*
 * Drives game audio through an AudioMixer, where six channels (SFX, music, world music, full
 * music, main volume and music cutoff) fade from their current value to a target over a set time.
 * Each setter records the start value, target and duration, resets the clock and enables the
 * component. Update then steps every unfinished channel with unscaled time and turns the component
 * off once none is left. The class also hands out idle SFX players for world and UI sounds,
 * building new ones when all are busy, and plays dialogue on one shared source. TeleportAtStart
 * picks a spawn point from the scene just left and the story progress, moves the player and camera
 * there, and returns the transition for it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundSystem : MonoBehaviour
{
    public enum DeckEnum { FIRST_DECK, SECOND_DECK, NONE, BOTH}

    // ---------- Variables ----------

    #region Public Properties

    public SoundSystem_SFXPlayer[] SFXPlayers_World;
    /// <summary>
    /// Preassigned players, searched in order before the fallback lists; every entry must be
    /// non-null because the search reads isPlaying on each one.
    /// </summary>
    public SoundSystem_SFXPlayer[] SFXPlayers_UI;

    /// <summary>
    /// Single dialogue source: PlayDialogue swaps its clip and restarts it, so a new line replaces
    /// one still playing.
    /// </summary>
    public AudioSource AS_DIAL;

    /// <summary>
    /// Hosts for the components created when a pool runs out: world players are added to worldSFX,
    /// UI players to UISFX.
    /// </summary>
    public GameObject worldSFX;
    public GameObject UISFX;
    public WorldMusic_Manager WorldMusic;
    /// <summary>
    /// Volume, pitch and cutoff are written through each group's audioMixer, while MixerMAIN is the
    /// mixer itself and is used directly.
    /// </summary>
    public AudioMixerGroup MixerSFX;
    public AudioMixerGroup MixerMUSIC;
    public AudioMixerGroup MixerMUSIC_WORLD;
    public AudioMixerGroup MixerMUSIC_FULL;
    public AudioMixer MixerMAIN;
    #endregion Public Properties

    #region Private Properties
    /// <summary>
    /// Exposed parameter names, which must match those exposed in the mixer asset; SetFloat looks
    /// them up by name and changes nothing when none matches.
    /// </summary>
    private const string MixerSFX_VolParam = "SFX_Vol";
    private const string MixerMUSIC_VolParam = "MUSIC_Vol";
    private const string MixerMAIN_VolParam = "MAIN_Vol";
    private const string MixerMUSIC_PitchParam = "MUSIC_Pitch";
    private const string MixerMUSIC_CutoffParam = "MUSIC_Cutoff";
    private const string MixerMUSIC_WORLD_VolParam = "MUSIC_WORLD_Vol";
    private const string MixerMUSIC_FULL_VolParam = "MUSIC_FULL_Vol";

    // For interpolation

    private float MixerSFX_CurrentDuration;
    /// <summary>
    /// Per-channel fade lengths in seconds, stored by the setters and used as the divisor when the
    /// elapsed time is turned into t.
    /// </summary>
    private float MixerMUSIC_CurrentDuration;
    private float MixerMAIN_CurrentDuration;
    private float MixerMUSIC_WORLD_CurrentDuration;
    private float MixerMUSIC_Cutoff_CurrentDuration;
    private float MixerMUSIC_FULL_CurrentDuration;
    
    /// <summary>
    /// Seconds elapsed in each fade, reset to zero by the setters and advanced by the step
    /// functions.
    /// </summary>
    private float MixerSFX_Time;
    private float MixerMUSIC_Time;
    private float MixerMUSIC_WORLD_Time;
    private float MixerMAIN_Time;
    private float MixerMUSIC_Cutoff_Time;
    private float MixerMUSIC_FULL_Time;
    #endregion Private Properties

    // ---------- Variables ----------



    // ---------- Functions ----------
    #region Public Functions
    [HideInInspector]
    public float panMultiplier = 0.7f;
    /// <summary>
    /// Slack outside the 0..1 viewport range that IsInViewport still accepts; with 0.2 each axis
    /// accepts -0.2 to 1.2, exclusive.
    /// </summary>
    [HideInInspector]
    public float camMargin = .2f;

    /// <summary>
    /// Values now applied to the mixer, in linear 0..1 form; the cutoff one is a 0..1 position
    /// between Cutoff_MinValue and Cutoff_MaxValue. Each new fade starts from these, so retargeting
    /// in the middle of a fade continues without a jump.
    /// </summary>
    [A_ProgressBar]
    public float MixerSFX_CurrentVolume = 1;
    [A_ProgressBar]
    public float MixerMUSIC_FULL_CurrentVolume = 1;
    [A_ProgressBar]
    public float MixerMUSIC_CurrentVolume = 1;
    [A_ProgressBar]
    public float MixerMAIN_CurrentVolume = 1;
    [A_ProgressBar]
    public float MixerMUSIC_WORLD_CurrentVolume = 1;
    [A_ProgressBar]
    public float MixerMUSIC_CurrentCutoff = 1;

    /// <summary>
    /// Fade targets. Writing one directly starts no fade, because only the setters clear the isDone
    /// flag that UpdateVolumes checks.
    /// </summary>
    public float MixerSFX_DesiredVolume = 1;
    public float MixerMUSIC_DesiredVolume = 1;
    private float MixerMUSIC_FULL_DesiredVolume = 1;
    public float MixerMAIN_DesiredVolume = 1;
    public float MixerMUSIC_WORLD_DesiredVolume = 1;
    public float MixerMUSIC_Cutoff_DesiredValue = 1;

    /// <summary>
    /// Value captured when a fade starts. Lerping from this fixed start keeps the change linear in
    /// time.
    /// </summary>
    private float MixerSFX_ValueOnStart = 1;
    private float MixerMUSIC_ValueOnStart = 1;
    private float MixerMAIN_ValueOnStart = 1;
    private float MixerMUSIC_WORLD_ValueOnStart = 1;
    private float MixerMUSIC_Cutoff_ValueOnStart = 1;
    private float MixerMUSIC_FULL_ValueOnStart = 1;

    /// <summary>
    /// True when a channel has nothing left to do. All start true, so the first Update finds
    /// nothing to step and disables the component until a setter runs.
    /// </summary>
    private bool MixerSFX_isDone = true;
    private bool MixerMUSIC_isDone = true;
    private bool MixerMAIN_isDone = true;
    private bool MixerMUSIC_WORLD_isDone = true;
    private bool MixerMUSIC_Cutoff_isDone = true;
    private bool MixerMUSIC_FULL_isDone = true;

    /// <summary>
    /// Advances the full-music fade by timeStep seconds and returns the fraction still left. t =
    /// elapsed / duration is capped at 1, which also marks the channel done, and the linear value
    /// is written as decibels. Example: a fade from 1 to 0 over 2 s has t = 0.25 after 0.5 s,
    /// giving volume 0.75 and about -2.5 dB.
    /// </summary>
    public float UpdateVolume_MUSIC_FULL(float timeStep)
    {
        MixerMUSIC_FULL_Time += timeStep;

        float t = (MixerMUSIC_FULL_Time) / (MixerMUSIC_FULL_CurrentDuration);
        if (t >= 1)
        {
            t = 1;
            MixerMUSIC_FULL_isDone = true;
        }
        MixerMUSIC_FULL_CurrentVolume = Mathf.Lerp(MixerMUSIC_FULL_ValueOnStart, MixerMUSIC_FULL_DesiredVolume, t);
        MixerMUSIC_FULL.audioMixer.SetFloat(MixerMUSIC_FULL_VolParam, LinearToDecibel(MixerMUSIC_FULL_CurrentVolume));
        return 1 - t;
    }
    /// <summary>
    /// Same stepping scheme for the SFX group; the arithmetic is traced on UpdateVolume_MUSIC_FULL.
    /// </summary>
    public float UpdateVolume_SFX(float timeStep)
    {
        MixerSFX_Time += timeStep;

        float t = (MixerSFX_Time) / (MixerSFX_CurrentDuration);
        if (t >= 1)
        {
            t = 1;
            MixerSFX_isDone = true;
        }
        MixerSFX_CurrentVolume = Mathf.Lerp(MixerSFX_ValueOnStart, MixerSFX_DesiredVolume, t);
        MixerSFX.audioMixer.SetFloat(MixerSFX_VolParam, LinearToDecibel(MixerSFX_CurrentVolume));
        return 1 - t;
    }
    /// <summary>
    /// Steps the music group volume; UpdateVolumes discards the 1 - t it returns.
    /// </summary>
    public float UpdateVolume_MUSIC(float timeStep)
    {
        MixerMUSIC_Time += timeStep;

        float t = (MixerMUSIC_Time) / (MixerMUSIC_CurrentDuration);
        if (t >= 1)
        {
            t = 1;
            MixerMUSIC_isDone = true;
        }
        MixerMUSIC_CurrentVolume = Mathf.Lerp(MixerMUSIC_ValueOnStart, MixerMUSIC_DesiredVolume, t);
        MixerMUSIC.audioMixer.SetFloat(MixerMUSIC_VolParam, LinearToDecibel(MixerMUSIC_CurrentVolume));
        return 1 - t;
    }
    public float UpdateVolume_MUSIC_WORLD(float timeStep)
    {
        MixerMUSIC_WORLD_Time += timeStep;

        float t = (MixerMUSIC_WORLD_Time) / (MixerMUSIC_WORLD_CurrentDuration);
        if (t >= 1)
        {
            t = 1;
            MixerMUSIC_WORLD_isDone = true;
        }
        MixerMUSIC_WORLD_CurrentVolume = Mathf.Lerp(MixerMUSIC_WORLD_ValueOnStart, MixerMUSIC_WORLD_DesiredVolume, t);
        MixerMUSIC_WORLD.audioMixer.SetFloat(MixerMUSIC_WORLD_VolParam, LinearToDecibel(MixerMUSIC_WORLD_CurrentVolume));
        return 1 - t;
    }
    /// <summary>
    /// Main volume is written straight to MixerMAIN rather than through a group's audioMixer.
    /// </summary>
    public float UpdateVolume_MAIN(float timeStep)
    {
        MixerMAIN_Time += timeStep;

        float t = (MixerMAIN_Time) / (MixerMAIN_CurrentDuration);
        if (t >= 1)
        {
            t = 1;
            MixerMAIN_isDone = true;
        }
        MixerMAIN_CurrentVolume = Mathf.Lerp(MixerMAIN_ValueOnStart, MixerMAIN_DesiredVolume, t);
        MixerMAIN.SetFloat(MixerMAIN_VolParam, LinearToDecibel(MixerMAIN_CurrentVolume));
        return 1 - t;
    }
    /// <summary>
    /// Steps the cutoff as a 0..1 position, then maps it into Cutoff_MinValue..Cutoff_MaxValue
    /// before writing. Mathf.Lerp clamps its t, so positions outside 0..1 stay within that range.
    /// Example: 0.5 becomes 10 + 0.5 × 21990 = 11005.
    /// </summary>
    public float UpdateCutoff_MUSIC(float timeStep)
    {
        MixerMUSIC_Cutoff_Time += timeStep;

        float t = (MixerMUSIC_Cutoff_Time) / (MixerMUSIC_Cutoff_CurrentDuration);
        if (t >= 1)
        {
            t = 1;
            MixerMUSIC_Cutoff_isDone = true;
        }
        MixerMUSIC_CurrentCutoff = Mathf.Lerp(MixerMUSIC_Cutoff_ValueOnStart, MixerMUSIC_Cutoff_DesiredValue, t);
        MixerMUSIC.audioMixer.SetFloat(MixerMUSIC_CutoffParam, Mathf.Lerp(Cutoff_MinValue, Cutoff_MaxValue, MixerMUSIC_CurrentCutoff));
        return 1 - t;
    }
    private const float Cutoff_MinValue = 10;
    private const float  Cutoff_MaxValue = 22000;
    /// <summary>
    /// Steps each unfinished channel with unscaled frame time, so fades go on while Time.timeScale
    /// is zero. Returns true only when no channel was stepped during this call, so a channel that
    /// finishes now still reports not done until the next call.
    /// </summary>
    public bool UpdateVolumes()
    {
        bool done = true;
        float dt = Time.unscaledDeltaTime;
        if (!MixerSFX_isDone)
        {
            UpdateVolume_SFX(dt);
            done = false;
        }
        if (!MixerMUSIC_isDone)
        {
            UpdateVolume_MUSIC(dt);
            done = false;
        }
        if (!MixerMUSIC_WORLD_isDone)
        {
            UpdateVolume_MUSIC_WORLD(dt);
            done = false;
        }
        if (!MixerMAIN_isDone)
        {
            UpdateVolume_MAIN(dt);
            done = false;
        }
        if (!MixerMUSIC_Cutoff_isDone)
        {
            UpdateCutoff_MUSIC(dt);
            done = false;
        }
        if (!MixerMUSIC_FULL_isDone)
        {
            UpdateVolume_MUSIC_FULL(dt);
            done = false;
        }
        return done;
    }

    /// <summary>
    /// Writes the pitch at once; pitch has no fade state, unlike the other channels.
    /// </summary>
    public void SetMusicPitch(float pitch)
    {
        MixerMUSIC.audioMixer.SetFloat(MixerMUSIC_PitchParam, pitch);
    }
    #endregion Public Functions

    #region MonoBehaviour Functions
    /// <summary>
    /// Switches Update off once every fade is finished; each setter that starts a fade sets enabled
    /// back to true.
    /// </summary>
    public void Update()
    {
        enabled = !UpdateVolumes();
    }

    /// <summary>
    /// Keeps one instance, and a later copy destroys its own GameObject. The survivor is detached
    /// from its parent because DontDestroyOnLoad applies only to root objects, so it is kept across
    /// scene loads.
    /// </summary>
    void Awake()
    {
        if (GameManager.SoundSystem)
        {
            Destroy(gameObject);
            return;
        }

        GameManager.SoundSystem = this;
        transform.parent = null;

        DontDestroyOnLoad(gameObject);
    }
    #endregion MonoBehaviour Functions

    #region Coroutines

    /// <summary>
    /// With a positive duration, stores the current value as the start, sets the target, restarts
    /// the clock and leaves the work to Update. Otherwise it sets start, current and target to val,
    /// marks the channel done and writes the mixer at once. Example: SetMusic_FullVolume(0.5f, 1)
    /// from 1 reaches 0.75 after 0.5 s.
    /// </summary>
    public void SetMusic_FullVolume(float val = 1, float duration = 1.5f)
    {

        if (duration > 0)
        {
            MixerMUSIC_FULL_ValueOnStart = MixerMUSIC_FULL_CurrentVolume;
            MixerMUSIC_FULL_DesiredVolume = val;
            MixerMUSIC_FULL_CurrentDuration = duration;
            MixerMUSIC_FULL_Time = 0;
            MixerMUSIC_FULL_isDone = false;
            enabled = true;
        }
        else
        {
            MixerMUSIC_FULL_DesiredVolume = MixerMUSIC_FULL_CurrentVolume = MixerMUSIC_FULL_ValueOnStart = val;
            MixerMUSIC_FULL_CurrentDuration = 0;
            MixerMUSIC_FULL_Time = 0;
            MixerMUSIC_FULL_isDone = true;
            MixerMUSIC_FULL.audioMixer.SetFloat(MixerMUSIC_FULL_VolParam, LinearToDecibel(MixerMUSIC_FULL_CurrentVolume));
        }
    }
    /// <summary>
    /// Music group version of the same two paths; a zero or negative duration is an instant change
    /// and ends any fade in progress.
    /// </summary>
    public void SetMusicVolume(float val = 1, float duration = 1.5f)
    {
        if (duration > 0)
        {
            MixerMUSIC_ValueOnStart = MixerMUSIC_CurrentVolume;
            MixerMUSIC_DesiredVolume = val;
            MixerMUSIC_CurrentDuration = duration;
            MixerMUSIC_Time = 0;
            MixerMUSIC_isDone = false;
            enabled = true;
        }
        else
        {
            MixerMUSIC_DesiredVolume = MixerMUSIC_CurrentVolume = MixerMUSIC_ValueOnStart = val;
            MixerMUSIC_CurrentDuration = 0;
            MixerMUSIC_Time = 0;
            MixerMUSIC_isDone = true;
            MixerMUSIC.audioMixer.SetFloat(MixerMUSIC_VolParam, LinearToDecibel(MixerMUSIC_CurrentVolume));
        }
    }
    public void SetMusic_WorldVolume(float val = 1, float duration = 1.5f)
    {
        if (duration > 0)
        {
            MixerMUSIC_WORLD_ValueOnStart = MixerMUSIC_WORLD_CurrentVolume;
            MixerMUSIC_WORLD_DesiredVolume = val;
            MixerMUSIC_WORLD_CurrentDuration = duration;
            MixerMUSIC_WORLD_Time = 0;
            MixerMUSIC_WORLD_isDone = false;
            enabled = true;
        }
        else
        {
            MixerMUSIC_WORLD_DesiredVolume = MixerMUSIC_WORLD_CurrentVolume = MixerMUSIC_WORLD_ValueOnStart = val;
            MixerMUSIC_WORLD_CurrentDuration = 0;
            MixerMUSIC_WORLD_Time = 0;
            MixerMUSIC_WORLD_isDone = true;
            MixerMUSIC_WORLD.audioMixer.SetFloat(MixerMUSIC_WORLD_VolParam, LinearToDecibel(MixerMUSIC_WORLD_CurrentVolume));
        }
    }
    public void SetSFXVolume(float val = 1, float duration = 1.5f)
    {
        if (duration > 0)
        {
            MixerSFX_ValueOnStart = MixerSFX_CurrentVolume;
            MixerSFX_DesiredVolume = val;
            MixerSFX_CurrentDuration = duration;
            MixerSFX_Time = 0;
            MixerSFX_isDone = false;
            enabled = true;
        }
        else
        {
            MixerSFX_DesiredVolume = MixerSFX_CurrentVolume = MixerSFX_ValueOnStart = val;
            MixerSFX_CurrentDuration = 0;
            MixerSFX_Time = 0;
            MixerSFX_isDone = true;
            MixerSFX.audioMixer.SetFloat(MixerSFX_VolParam, LinearToDecibel(MixerSFX_CurrentVolume));
        }
    }
    /// <summary>
    /// Main volume version, whose instant path writes to MixerMAIN directly.
    /// </summary>
    public void SetMainVolume(float val = 1, float duration = 1.5f)
    {
        if (duration > 0)
        {
            MixerMAIN_ValueOnStart = MixerMAIN_CurrentVolume;
            MixerMAIN_DesiredVolume = val;
            MixerMAIN_CurrentDuration = duration;
            MixerMAIN_Time = 0;
            MixerMAIN_isDone = false;
            enabled = true;
        }
        else
        {
            MixerMAIN_DesiredVolume = MixerMAIN_CurrentVolume = MixerMAIN_ValueOnStart = val;
            MixerMAIN_CurrentDuration = 0;
            MixerMAIN_Time = 0;
            MixerMAIN_isDone = true;
            MixerMAIN.SetFloat(MixerMAIN_VolParam, LinearToDecibel(MixerMAIN_CurrentVolume));
        }
    }
    /// <summary>
    /// Here val is a 0..1 position, not a frequency; the instant path maps it to 10..22000 the same
    /// way UpdateCutoff_MUSIC does.
    /// </summary>
    public void SetMusicCutoff(float val = 1, float duration = 1.5f)
    {
        if (duration > 0)
        {
            MixerMUSIC_Cutoff_ValueOnStart = MixerMUSIC_CurrentCutoff;
            MixerMUSIC_Cutoff_DesiredValue = val;
            MixerMUSIC_Cutoff_CurrentDuration = duration;
            MixerMUSIC_Cutoff_Time = 0;
            MixerMUSIC_Cutoff_isDone = false;
            enabled = true;
        }
        else
        {
            MixerMUSIC_Cutoff_DesiredValue = MixerMUSIC_CurrentCutoff = MixerMUSIC_Cutoff_ValueOnStart = val;
            MixerMUSIC_Cutoff_CurrentDuration = 0;
            MixerMUSIC_Cutoff_Time = 0;
            MixerMUSIC_Cutoff_isDone = true;
            MixerMUSIC.audioMixer.SetFloat(MixerMUSIC_CutoffParam, Mathf.Lerp(Cutoff_MinValue, Cutoff_MaxValue, MixerMUSIC_CurrentCutoff));
        }
    }

    #endregion Coroutines

    // ---------- SFX Helpers -----------

    #region SFX Coroutines

    private List<SoundSystem_SFXPlayer> SFXPlayers_World_Fallback = new List<SoundSystem_SFXPlayer>(16);
    /// <summary>
    /// Returns the first preassigned world player that is not playing, then the first idle fallback
    /// player. Only if all are busy does it build a new one on worldSFX, routed to MixerSFX. New
    /// players join the fallback list and are reused later, so the pool grows to match peak demand
    /// and nothing here shrinks it.
    /// </summary>
    public SoundSystem_SFXPlayer GetFirstAvailableSFXPlayer_World()
    {
        for (int i = 0; i < SFXPlayers_World.Length; i++)
        {
            if (SFXPlayers_World[i].isPlaying)
            {
                continue;
            }
            return SFXPlayers_World[i];
        }
        for (int i = 0; i < SFXPlayers_World_Fallback.Count; i++)
        {
            if (SFXPlayers_World_Fallback[i].isPlaying)
            {
                continue;
            }
            return SFXPlayers_World_Fallback[i];
        }
        SoundSystem_SFXPlayer newPlayer = worldSFX.AddComponent<SoundSystem_SFXPlayer>();

        newPlayer.ShouldSyncWithPause = true;
        newPlayer.audioSource = worldSFX.AddComponent<AudioSource>();
        // The chained assignment sets all five flags to false, so world sounds keep effects and
        // reverb zones.
        newPlayer.audioSource.bypassReverbZones = newPlayer.audioSource.bypassEffects = newPlayer.audioSource.mute = newPlayer.audioSource.playOnAwake = newPlayer.audioSource.loop = false;
        newPlayer.audioSource.outputAudioMixerGroup = MixerSFX;
        SFXPlayers_World_Fallback.Add(newPlayer);
        return newPlayer;
    }

    private List<SoundSystem_SFXPlayer> SFXPlayers_UI_Fallback = new List<SoundSystem_SFXPlayer>(16);
    /// <summary>
    /// Same search order as the world version; new UI players bypass effects and reverb zones, and
    /// their ShouldSyncWithPause is false.
    /// </summary>
    public SoundSystem_SFXPlayer GetFirstAvailableSFXPlayer_UI()
    {
        for (int i = 0; i < SFXPlayers_UI.Length; i++)
        {
            if (SFXPlayers_UI[i].isPlaying)
            {
                continue;
            }
            return SFXPlayers_UI[i];
        }
        for (int i = 0; i < SFXPlayers_UI_Fallback.Count; i++)
        {
            if (SFXPlayers_UI_Fallback[i].isPlaying)
            {
                continue;
            }
            return SFXPlayers_UI_Fallback[i];
        }
        SoundSystem_SFXPlayer newPlayer = UISFX.AddComponent<SoundSystem_SFXPlayer>();
        newPlayer.ShouldSyncWithPause = false;
        newPlayer.audioSource = UISFX.AddComponent<AudioSource>();
        newPlayer.audioSource.mute = newPlayer.audioSource.playOnAwake = newPlayer.audioSource.loop = false;
        newPlayer.audioSource.bypassReverbZones = newPlayer.audioSource.bypassEffects = true;
        newPlayer.audioSource.outputAudioMixerGroup = MixerSFX;
        SFXPlayers_UI_Fallback.Add(newPlayer);
        return newPlayer;
    }

    /// <summary>
    /// Calls ResetSource on every player in all four collections, fallback players included.
    /// </summary>
    public void ResetSFXPlayers()
    {
        for (int i = 0; i < SFXPlayers_World.Length; i++)
        {
            SFXPlayers_World[i].ResetSource();
        }
        for (int i = 0; i < SFXPlayers_World_Fallback.Count; i++)
        {
            SFXPlayers_World_Fallback[i].ResetSource();
        }
        for (int i = 0; i < SFXPlayers_UI.Length; i++)
        {
            SFXPlayers_UI[i].ResetSource();
        }
        for (int i = 0; i < SFXPlayers_UI_Fallback.Count; i++)
        {
            SFXPlayers_UI_Fallback[i].ResetSource();
        }
    }

    /// <summary>
    /// Holds the player chosen by the latest Play call; each call overwrites it before returning
    /// it.
    /// </summary>
    private SoundSystem_SFXPlayer tmp_SFXPlayer;
    #region UI SFX
    /// <summary>
    /// A returned player may be handed out again once it stops playing, so a caller that keeps it
    /// must not assume it still owns that player.
    /// </summary>
    public SoundSystem_SFXPlayer PlayUI_SFX(SFX soundclip, float multiplier = 1f)
    {
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_UI();
        tmp_SFXPlayer.Play(soundclip, multiplier, false);
        return tmp_SFXPlayer;
    }
    /// <summary>
    /// Same as PlayUI_SFX except that true is passed as the loop argument.
    /// </summary>
    public SoundSystem_SFXPlayer PlayUI_SFX_Loop(SFX soundclip, float multiplier = 1f)
    {
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_UI();
        tmp_SFXPlayer.Play(soundclip, multiplier, true);
        return tmp_SFXPlayer;
    }

    #endregion UI SFX
    #region World SFX
    public SoundSystem_SFXPlayer PlayW_SFX(SFX soundClip, Vector2 Position, float VelocityMultiplier = 1f)
    {
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_World();
        tmp_SFXPlayer.Play(soundClip, Position, VelocityMultiplier, false);
        return tmp_SFXPlayer;
    }
    /// <summary>
    /// Returns null and takes no player when target is missing; Unity's bool conversion also treats
    /// a destroyed object as missing.
    /// </summary>
    public SoundSystem_SFXPlayer PlayW_SFX(SFX soundclip, Transform target, float velocityMultiplier = 1f)
    {
        if (!target)
        {
            return null;
        }
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_World();
        tmp_SFXPlayer.Play(soundclip, target, velocityMultiplier, false);
        return tmp_SFXPlayer;
    }
    

    /// <summary>
    /// Tests a viewport-space point against 0..1 widened by camMargin. With 0.2, x = 1.1 passes and
    /// x = 1.25 fails, and exactly -0.2 also fails because the bounds are strict.
    /// </summary>
    public bool IsInViewport(Vector2 position)
    {
        if (position.x > -camMargin && position.x < 1 + camMargin && position.y > -camMargin && position.y < 1 + camMargin)
        {
            return true;
        }

        return false;
    }
    public SoundSystem_SFXPlayer PlayW_SFX(SFX soundClip, float VelocityMultiplier = 1f)
    {
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_World();
        tmp_SFXPlayer.Play(soundClip, VelocityMultiplier, false);
        return tmp_SFXPlayer;
    }
    public SoundSystem_SFXPlayer PlayW_LoopingSFX(SFX soundClip, float velocityMultiplier = 1f)
    {
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_World();
        tmp_SFXPlayer.Play_Loop(soundClip, velocityMultiplier);
        return tmp_SFXPlayer;
    }
    public SoundSystem_SFXPlayer PlayW_LoopingSFX(SFX soundClip, Vector2 position, float velocityMultiplier = 1f)
    {
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_World();
        tmp_SFXPlayer.Play_Loop(soundClip, position, velocityMultiplier);
        return tmp_SFXPlayer;
    }
    /// <summary>
    /// With no target, an idle world player is returned with nothing played on it.
    /// </summary>
    public SoundSystem_SFXPlayer PlayW_LoopingSFX(SFX soundClip, Transform target, float velocityMultiplier = 1f)
    {
        if (!target)
        {
            return GetFirstAvailableSFXPlayer_World();
        }
        tmp_SFXPlayer = GetFirstAvailableSFXPlayer_World();
        tmp_SFXPlayer.Play_Loop(soundClip, target, velocityMultiplier);
        return tmp_SFXPlayer;
    }

    #endregion World SFX

    /// <summary>
    /// Ignores a null SFX or one without a clip. With randomPitch it adds 1 minus a random draw
    /// from pitchRange to VoicePitch: base 1, range 0.9..1.1 and a draw of 0.95 give 1.05.
    /// </summary>
    public void PlayDialogue(SFX soundClip, float VoicePitch)
    {
        if (soundClip == null || soundClip.clip == null)
        {
            return;
        }
        AS_DIAL.volume = soundClip.volume;
        AS_DIAL.clip = soundClip.clip;

        AS_DIAL.pitch = VoicePitch
            + (soundClip.randomPitch ? (1 - UnityEngine.Random.Range(soundClip.pitchRange.x, soundClip.pitchRange.y)) : 0);

        AS_DIAL.Play();
    }

    #endregion SFX Coroutines

    #region Utils
    /// <summary>
    /// Converts linear gain with 20·log10, so 0.5 gives about -6.02 dB and 1 gives 0. Zero maps to
    /// -144 dB instead of the negative infinity Log10 would return.
    /// </summary>
    float LinearToDecibel(float linear)
    {
        float dB;

        if (linear != 0)
            dB = 20.0f * Mathf.Log10(linear);
        else
            dB = -144.0f;

        return dB;
    }

    // convert decibel value to linear
    float DecibelToLinear(float dB)
    {
        // Inverse of LinearToDecibel, so -6.02 dB gives about 0.5.
        float linear = Mathf.Pow(10.0f, dB / 20.0f);
        return linear;
    }

    #endregion Utils

    private void OnDestroy()
    {

    }
}
/// <summary>
/// Closed subclass of the generic dictionary for string keys and Vector2 values, marked
/// Serializable.
/// </summary>
[System.Serializable]
public class Vector2Dictionnary : SerializableDictionary<string, Vector2> { }

/// <summary>
/// Pairs the scenes a player may arrive from with the spawn points for that arrival;
/// TeleportAtStart matches the scene name first and then picks a point by story progress.
/// </summary>
[System.Serializable]
public class TeleportPoint
{
    public SceneSO[] Scenes;
    [System.Serializable]
    public class Point
    {
        /// <summary>
        /// Story index from which this point is eligible; a point whose index is above the save
        /// slot's is skipped.
        /// </summary>
        [MainStorySegment]
        public int MainStoryIndex;
        public Transform teleportationPoint;
        public TransitionType transitionType;
        /// <summary>
        /// When set, the arrival is inside this house: the camera leaves world bounds for the house
        /// bounds and OnEnter runs.
        /// </summary>
        public House inHouse;
        public NPC.movementEnum StateAtStart = NPC.movementEnum.Walk;
        public bool forceGround = true;
        /// <summary>
        /// Facing applied on arrival; direction.stop leaves the current facing as it is.
        /// </summary>
        public direction startDirection = direction.right;
        [Space]
        public UnityEngine.Events.UnityEvent callback;
    }
    public Point[] Points;

    /// <summary>
    /// Compares lastSceneName, case-sensitively, with each SceneName in Scenes; an empty array
    /// gives false.
    /// </summary>
    public bool isSameScene(string lastSceneName)
    {
        for (int i = 0; i < Scenes.Length; i++)
        {
            if (Scenes[i].SceneName.Equals(lastSceneName))
            {
                return true;
            }
        }
        return false;
    }
}
public class TeleportAtStart : MonoBehaviour
{
    public TeleportPoint[] tpPoints;
    public TeleportPoint[] frog_tpPoints;

    /// <summary>
    /// Returns null for a null or empty name. Otherwise it searches frog_tpPoints or tpPoints,
    /// never both. In each group whose scenes include LastSceneName it walks Points from last to
    /// first and takes the first point whose MainStoryIndex does not exceed the slot's. Example:
    /// points at 0, 3 and 7 with slot index 5 pick the one at 3. A slot index of -1 or less takes
    /// the last point outright. If no point qualifies, the next matching group is tried, and null
    /// is returned when none is left.
    /// </summary>
    public TransitionFX Teleport(string LastSceneName, bool teleportedByFrog)
    {
        if (string.IsNullOrEmpty(LastSceneName))
        {
            Debug.Log("LastScene is null, we cancel teleport.");
            return null;
        }

        Debug.Log("Trying to teleport from " + LastSceneName);
        if (teleportedByFrog)
        {
            for (int i = 0; i < frog_tpPoints.Length; i++)
            {
                if (frog_tpPoints[i].isSameScene(LastSceneName))
                {
                    Debug.Log("We've got a TP point!");
                    // We got a match
                    // Now, we select the correct TP point
                    for (int j = frog_tpPoints[i].Points.Length - 1; j >= 0; j--)
                    {
                        Debug.Log("Checking for main story...");
                        if (GameManager.CurrentSlot.MainStoryIndex > -1 && GameManager.CurrentSlot.MainStoryIndex < frog_tpPoints[i].Points[j].MainStoryIndex)
                        {
                            continue;
                        }

                        // Correct TP point found!
                        Success(frog_tpPoints[i], j);
                        // Success runs before the transition is fetched, so the player is already
                        // placed when the caller gets it.
                        return TransitionModule.S.GetTransition(frog_tpPoints[i].Points[j].transitionType);
                    }
                }
            }
            return null;
        }

        for (int i = 0; i < tpPoints.Length; i++)
        {
            if (tpPoints[i].isSameScene(LastSceneName))
            {
                Debug.Log("We've got a TP point!");
                // We got a match
                // Now, we select the correct TP point
                for (int j = tpPoints[i].Points.Length - 1; j >= 0; j--)
                {
                    Debug.Log("Checking for main story...");
                    if (GameManager.CurrentSlot.MainStoryIndex > -1 && GameManager.CurrentSlot.MainStoryIndex < tpPoints[i].Points[j].MainStoryIndex)
                    {
                        continue;
                    }

                    // Correct TP point found!
                    Success(tpPoints[i], j);
                    return TransitionModule.S.GetTransition(tpPoints[i].Points[j].transitionType);
                }
            }

        }

        return null;
    }

    /// <summary>
    /// Puts the player 0.1 units above the chosen point, while the camera goes to the point itself.
    /// It applies the facing as an int to the horizontal axis, the velocity direction and the leg
    /// flip, then sets up house state when a house is assigned. The callback runs last, so it sees
    /// the final position.
    /// </summary>
    public void Success(TeleportPoint tpPoint, int pointIndex)
    {
        LevelSpecific.S.Piku.Teleport((Vector2)tpPoint.Points[pointIndex].teleportationPoint.position + Vector2.up * 0.1f, tpPoint.Points[pointIndex].forceGround, false);

        if (tpPoint.Points[pointIndex].startDirection != direction.stop)
        {
            LevelSpecific.S.Piku.lastAxisHorizontal = (int)tpPoint.Points[pointIndex].startDirection;
            LevelSpecific.S.Piku.velocityDirection = (int)tpPoint.Points[pointIndex].startDirection;

            LevelSpecific.S.Piku.legSystem.Flip((int)tpPoint.Points[pointIndex].startDirection);
        }
        
        LevelSpecific.S.PikuCam.InstantMove((Vector2)tpPoint.Points[pointIndex].teleportationPoint.position, true);
        if (tpPoint.Points[pointIndex].inHouse)
        {
            // The house bounds replace the world bounds, and nothing here turns world bounds back
            // on.
            LevelSpecific.S.PikuCam.useWorldBounds = false;
            LevelSpecific.S.Piku.CurrentHouse = tpPoint.Points[pointIndex].inHouse;
            tpPoint.Points[pointIndex].inHouse.OnEnter(LevelSpecific.S.Piku);
            LevelSpecific.S.PikuCam.InstantBounds(tpPoint.Points[pointIndex].inHouse.camBounds);
        }

        if(tpPoint.Points[pointIndex].callback != null)
        {
            tpPoint.Points[pointIndex].callback.Invoke();
        }
    }
}
