/*
 * Tests WeatherManager state switching and how Pikuniku.Darkness packs its lights. The thunder
 * test wires up rain, filter, flash and rain-sound objects and switches to THUNDER. It then steps
 * frames through 31 seconds of game time, noting each frame where the flash renderer turns on, to
 * check when the first flash comes and the gaps between flashes. Switching to SUNNY clears the
 * night keyword and the rain, and after a second the manager is expected to have disabled itself.
 * The Darkness test checks that each light is packed as a vector into a fixed-size array.
 */
using UnityEngine;
using Xunit;

public class LevelWeatherTests : EngineTest
{
    [Fact]
    public void ThunderWeatherRainsTurnsNightOnAndFlashesEveryFiveToFifteenSeconds()
    {
        LevelKit.Scene();
        PikuIdentity();
        var weather = Make<WeatherManager>();
        weather.renderer_Filter = weather.gameObject.AddComponent<MeshRenderer>();
        weather.renderers_Rain = new MeshRenderer[] { new GameObject("Rain").AddComponent<MeshRenderer>() };
        weather.Thunder_Renderer = new GameObject("Flash").AddComponent<MeshRenderer>();
        weather.Thunder_Renderer.sharedMaterial = new Material((Shader)null);
        weather.Thunder_Duration = 0.5f;
        weather.rainAudioSource = new GameObject("RainSound").AddComponent<SimpleAudioSource>();
        weather.rainAudioSource.AS = weather.rainAudioSource.gameObject.AddComponent<AudioSource>();
        // This is a 10-second clip: 441000 samples at 44100 Hz.
        weather.rainAudioSource.AS.clip = AudioClip.Create("rain", 441000, 1, 44100, false);
        EngineLoop.Frame();

        weather.SwitchState(WeatherManager.WeatherState.THUNDER);
        Assert.True(weather.renderers_Rain[0].enabled);
        Assert.True(weather.renderer_Filter.enabled);
        Assert.True(Shader.IsKeywordEnabled("_NIGHT_GLOBAL"));
        Assert.Equal(1f, Shader.GetGlobalFloat("_NightValue"));

        float start = Time.time;
        var flashes = new System.Collections.Generic.List<float>();
        bool wasOn = false;
        while (Time.time - start < 31f)
        {
            EngineLoop.Frame();
            // Only off-to-on edges are recorded, so a flash that lasts several frames counts once.
            if (weather.Thunder_Renderer.enabled && !wasOn)
            {
                flashes.Add(Time.time - start);
            }
            wasOn = weather.Thunder_Renderer.enabled;
        }
        Assert.True(flashes.Count >= 2);
        // The first flash must come within 15 s, plus a small margin for frame stepping.
        Assert.InRange(flashes[0], 0f, 15.1f);
        for (int i = 1; i < flashes.Count; i++)
        {
            Assert.InRange(flashes[i] - flashes[i - 1], 5.4f, 15.6f);
        }

        weather.SwitchState(WeatherManager.WeatherState.SUNNY);
        Assert.False(Shader.IsKeywordEnabled("_NIGHT_GLOBAL"));
        Assert.False(weather.renderers_Rain[0].enabled);
        EngineLoop.Run(1f);
        Assert.False(weather.enabled);
    }

    [Fact]
    public void DarknessPacksEachLightIntoTheMaterialsLightArray()
    {
        var darkness = Make<Pikuniku.Darkness>();
        // Darkness stays disabled while its material and lights are set, so it first runs with
        // both in place.
        darkness.enabled = false;
        darkness.material = new Material((Shader)null);
        var lamp = Make<Pikuniku.Light>();
        lamp.transform.position = new Vector3(3f, -2f, 5f);
        lamp.Radius = 4f;
        lamp.Intensity = 0.5f;
        darkness.Lights = new Pikuniku.Light[] { Make<Pikuniku.Light>(), lamp };
        darkness.enabled = true;
        EngineLoop.Frame();
        var lights = darkness.material.GetVectorArray("_Lights");
        // The array always holds 10 slots, while _LightsLength carries the real count of 2.
        Assert.Equal(10, lights.Length);
        // The lamp at (3, −2, 5) loses z; radius 4 and intensity 0.5 fill the z and w slots.
        Assert.Equal(new Vector4(3f, -2f, 4f, 0.5f), lights[1]);
        // A default light is expected to pack as the origin with radius 1 and intensity 1.
        Assert.Equal(new Vector4(0f, 0f, 1f, 1f), lights[0]);
        Assert.Equal(2, darkness.material.GetInt("_LightsLength"));
    }
}
