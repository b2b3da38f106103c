/*
 * Applies a weather state to the scene. SUNNY hides the filter and rain renderers and clears the
 * global night shader value, while RAINY and THUNDER show them and set the night value to 1.
 * Shader globals outlive this object, so Awake records the night float and keyword and OnDestroy
 * restores them. In THUNDER, Update waits a random 5 to 15 seconds and then runs a flash that
 * fades over Thunder_Duration; if the flash renderer is visible, the flash also plays a sound,
 * rumble, camera shake and villager reactions. House enter and exit events from the Piku character
 * toggle a low-pass filter during rain or thunder.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class WeatherManager : MonoBehaviour
{
    /// <summary>
    /// Odin reads the NightInfo property for this box's text, showing whether the global night
    /// keyword is currently on.
    /// </summary>
    [InfoBox("$NightInfo")]
    public WeatherState State;

    public MeshRenderer renderer_Filter;
    public MeshRenderer[] renderers_Rain;
    public LowPassFilterManager lowPassFilter;
    public enum WeatherState { SUNNY, RAINY, THUNDER }
    private const string Night_Keyword = "_NIGHT_GLOBAL";
    private const string Night_PropertyName = "_NightValue";

    private int _Night_PropertyID = 666;
    private int Night_PropertyID
    {
        get
        {
            // The id is looked up on first use, while the field still holds its initial value, and
            // cached afterwards.
            if (_Night_PropertyID == 666) { _Night_PropertyID = Shader.PropertyToID(Night_PropertyName); }
            return _Night_PropertyID;
        }
    }

    bool delegatesAreOn = false;

    private float NightValueOnStart;
    private bool NightEnabledOnStart;

    bool NightKEnabled { get { return Shader.IsKeywordEnabled(Night_Keyword); } }

    private string NightInfo
    {
        get
        {
            if (NightKEnabled)
            {
                return "Night: ENABLED";
            }
            else
            {
                return "Night: DISABLED";
            }
        }
    }

    [Button(ButtonSizes.Medium)]
    public void Apply()
    {
        switch (State)
        {
            case WeatherState.SUNNY:
                {
                    if (renderer_Filter) { renderer_Filter.enabled = false; }
                    SetRainRenderers(false);
                    UpdateNightEffect(0F);
                    rainAudioSource.Stop(2f);
                }
                break;
            case WeatherState.RAINY:
                {
                    if (renderer_Filter) { renderer_Filter.enabled = true; }
                    SetRainRenderers(true);
                    UpdateNightEffect(1F);
                    rainAudioSource.Play(2f);
                }
                break;
            // THUNDER applies the same look as RAINY; the flashes are added only by Update.
            case WeatherState.THUNDER:
                {
                    if (renderer_Filter) { renderer_Filter.enabled = true; }
                    SetRainRenderers(true);
                    UpdateNightEffect(1F);
                    rainAudioSource.Play(2f);
                }
                break;
        }
    }

    private void OnEnterHouse(House house)
    {
        if (lowPassFilter)
        {
            // The filter reacts only during rain or thunder; in SUNNY, entering or leaving a house
            // leaves it unchanged.
            if (State == WeatherState.RAINY || State == WeatherState.THUNDER)
            {
                lowPassFilter.Set(true, 0.5f);
            }
        }
    }
    private void OnExitHouse(House house)
    {
        if (lowPassFilter)
        {
            if (State == WeatherState.RAINY || State == WeatherState.THUNDER)
            {
                lowPassFilter.Set(false, 0.5f);
            }
        }
    }

    public void UpdateNightEffect(float value)
    {
        Shader.SetGlobalFloat(Night_PropertyID, value);
        // Any non-zero value enables the keyword, so intermediate values keep the night variant
        // on.
        if (value == 0)
        {
            Shader.DisableKeyword(Night_Keyword);
        }
        else
        {
            Shader.EnableKeyword(Night_Keyword);
        }
    }

    void Awake()
    {
        NightValueOnStart = Shader.GetGlobalFloat(Night_PropertyID);
        NightEnabledOnStart = Shader.IsKeywordEnabled(Night_Keyword);
    }

#region THUNDER
    private Material Thunder_Mat;
    private Color Thunder_CurrentColor;
    private float Thunder_NextTime = 0F;
    private float Thunder_CurrentTime;
    public float Thunder_Duration;
    private bool Thunder_Active;

    public MeshRenderer Thunder_Renderer;
    public Color Thunder_Color;

    public SFX_Object SFX_Thunder;
    public RumbleAsset rumble_thunder;

    private bool Thunder_hasBounced = false;
#endregion

    void Start()
    {
        if (Thunder_Renderer)
        {
            // Reading .material gives this renderer its own material instance; assigning that
            // instance back as sharedMaterial keeps the renderer on the copy whose color the flash
            // fades.
            Thunder_Mat = Thunder_Renderer.material;
            Thunder_Renderer.sharedMaterial = Thunder_Mat;
            Thunder_Mat.color = Thunder_Color;
            Thunder_Renderer.enabled = false;
        }

        // The first flash comes 5 to 15 seconds after start.
        Thunder_NextTime = Time.time + Random.Range(5F, 15F);

        LevelSpecific.S.Piku.Event_EnterHouse += OnEnterHouse;
        LevelSpecific.S.Piku.Event_ExitHouse += OnExitHouse;

        // At start the filter follows whether Piku is already in a house, whatever the current
        // weather.
        if (lowPassFilter)
        {
            if (LevelSpecific.S.Piku.CurrentHouse)
            {
                lowPassFilter.Set(true, 0.5f);
            }
            else
            {
                lowPassFilter.Set(false, 0.5f);
            }
        }
    }

    private void OnDestroy()
    {
        Shader.SetGlobalFloat(Night_PropertyID, NightValueOnStart);
        if (NightEnabledOnStart)
        {
            Shader.EnableKeyword(Night_Keyword);
            Debug.Log("Enabling night");
        }
        else
        {
            Shader.DisableKeyword(Night_Keyword);
            Debug.Log("Disabling night");
        }
    }

    public void SetRainRenderers(bool shouldBeEnabled)
    {
        for (int i = 0; i < renderers_Rain.Length; i++)
        {
            renderers_Rain[i].enabled = shouldBeEnabled;
        }
    }

    void Update()
    {
        // A running flash finishes even after the state has left THUNDER; otherwise Update
        // disables itself until SwitchState re-enables it.
        if (State == WeatherManager.WeatherState.THUNDER || Thunder_Active)
        {
            if (Thunder_Active)
            {
                UpdateThunder();
            }
            else
            {
                WaitForNextThunder();
            }
        }
        else
        {
            enabled = false;
        }

    }

    public void SwitchState(WeatherState newState)
    {
        State = newState;
        Apply();
        // Re-enabling lets Update pick up a switch to THUNDER.
        enabled = true;
    }
    [Button(ButtonSizes.Medium)]
    [HideInEditorMode]
    public void LaunchThunder()
    {
        Thunder_Active = true;
        Thunder_CurrentColor = Thunder_Color;
        Thunder_CurrentTime = 0;
        Thunder_Mat.color = Thunder_Color;
        Thunder_Renderer.enabled = true;
        Thunder_hasBounced = false;
        enabled = true;
    }

    public SimpleAudioSource rainAudioSource;

    private void UpdateThunder()
    {
        // The effects fire once per flash, on its first update, and only when the flash renderer
        // is on screen.
        if (!Thunder_hasBounced)
        {
            if (Thunder_Renderer.isVisible)
            {
                if (SFX_Thunder)
                {
                    GameManager.SoundSystem.PlayW_SFX(SFX_Thunder, LevelSpecific.S.Piku.bodyRb.position);
                }
                PlayerManager.S.GetPlayer(0).Vibrate_OneShot(rumble_thunder, 0.5f);
                MakeVillagersBounce();
                LevelSpecific.S.PikuCam.Shake(Thunder_Duration, 2f);
            }
            Thunder_hasBounced = true;
        }
        // For example, with Thunder_Duration 0.5, after 0.25 s lerp is 0.5 and the flash alpha is
        // 0.5; at lerp 1 the flash ends, its renderer hides and the next flash is scheduled 5 to
        // 15 s later.
        float lerp = Thunder_CurrentTime / Thunder_Duration;
        if (lerp >= 1F)
        {
            lerp = 1F;
            Thunder_Active = false;
            Thunder_NextTime = Time.time + Random.Range(5F, 15F);
            Thunder_Renderer.enabled = false;
        }
        else
        {
            Thunder_CurrentTime += Time.deltaTime;
        }

        if (Thunder_Renderer.isVisible)
        {
            Thunder_Color.a = 1F - lerp;
            Thunder_Mat.color = Thunder_Color;
        }
    }

    private void WaitForNextThunder()
    {
        if (Thunder_NextTime > Time.time) { return; }
        LaunchThunder();
    }

    void MakeVillagersBounce()
    {
        for (int i = 0; i < LevelSpecific.S.VillagersInScene.Count; i++)
        {
            // Only villagers that are awake, not talking, walking, visible and outside houses
            // react: each jumps and looks surprised for half the flash duration.
            if (LevelSpecific.S.VillagersInScene[i].isSleeping) { continue; }
            if (LevelSpecific.S.VillagersInScene[i].isTalking) { continue; }
            if (LevelSpecific.S.VillagersInScene[i].state_Movement != NPC.movementEnum.Walk) { continue; }
            if (!LevelSpecific.S.VillagersInScene[i].bodyRenderer.isVisible) { continue; }
            if (LevelSpecific.S.VillagersInScene[i].CurrentHouse) { continue; }

            LevelSpecific.S.VillagersInScene[i].Jump(1f, false);
            LevelSpecific.S.VillagersInScene[i].Act(expressionEnum.surprised, Thunder_Duration / 2f);
        }
    }

}
