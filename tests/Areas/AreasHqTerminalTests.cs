/*
 * An HQ terminal toggles on or off only when the kick button (button 3 on the story pad) is held
 * from an ActionModule activation until the load bar fills. The test releases the button early
 * once, then holds it through two full hacks. It checks the on flag, the Event_ON callback, the
 * icon material, the load bar's scale and visibility, and whether the component is enabled.
 */
using UnityEngine;
using Xunit;

public class AreasHqTerminalTests : EngineTest
{
    /// <summary>
    /// Builds the terminal inactive so every referenced renderer, transform, material and the panel
    /// juicer are set before it wakes.
    /// </summary>
    static HQ_Terminal Terminal()
    {
        var go = new GameObject("Terminal");
        go.SetActive(false);
        var terminal = go.AddComponent<HQ_Terminal>();
        terminal.am = go.AddComponent<ActionModule>();
        terminal.am.TriggerCollider = go.AddComponent<CircleCollider2D>();
        terminal.transform_loadBar = new GameObject("LoadBar").transform;
        terminal.renderer_icon = go.AddComponent<MeshRenderer>();
        terminal.renderer_loadBar = terminal.transform_loadBar.gameObject.AddComponent<MeshRenderer>();
        terminal.renderer_loadBar_bg = new GameObject("LoadBarBg").AddComponent<MeshRenderer>();
        // Two separate material instances, so Assert.Same on the icon's shared material can tell
        // the on state from the off state.
        terminal.mat_iconTrue = new Material(Shader.Find("Standard"));
        terminal.mat_iconFalse = new Material(Shader.Find("Standard"));
        var panel = new GameObject("Panel");
        terminal.panelJuicer = panel.AddComponent<AutoJuicer>();
        terminal.panelJuicer.animatedTransform = panel.transform;
        go.SetActive(true);
        return terminal;
    }

    [Fact]
    public void HoldingKickForTheHackDurationTogglesTheTerminalAndLettingGoEarlyDoesNot()
    {
        // The area scene supplies LevelSpecific.S.Piku, which each activation is made with.
        AreasKit.Scene();
        var terminal = Terminal();
        bool turnedOn = false;
        terminal.Event_ON += instant => turnedOn = true;
        EngineLoop.Frame();
        // The terminal stays disabled until something activates it.
        Assert.False(terminal.enabled);

        // Let go after 0.1 s: the load bar empties and nothing toggles.
        StoryRig.Pad.SetButton(3, true);
        terminal.am.Activate(LevelSpecific.S.Piku, 0);
        EngineLoop.Run(0.1f);
        // After 0.1 s the bar is part full, between 0.3 and 0.7 of its width. A 0.3 s hold, as
        // below, is long enough to finish it.
        Assert.InRange(terminal.transform_loadBar.localScale.x, 0.3f, 0.7f);
        StoryRig.Pad.SetButton(3, false);
        EngineLoop.Frame();
        Assert.False(terminal.isOn);
        Assert.False(terminal.enabled);
        // Releasing early empties the bar to 0, leaves the terminal off and disables it again.
        Assert.Equal(0f, terminal.transform_loadBar.localScale.x);

        StoryRig.Pad.SetButton(3, true);
        terminal.am.Activate(LevelSpecific.S.Piku, 0);
        EngineLoop.Run(0.3f);
        Assert.True(terminal.isOn);
        Assert.True(turnedOn);
        Assert.Same(terminal.mat_iconTrue, terminal.renderer_icon.sharedMaterial);
        // Once the hack completes, the load bar renderer is hidden.
        Assert.False(terminal.renderer_loadBar.enabled);

        // A second full hold with the button still down toggles the terminal back off and swaps in
        // the off icon.
        terminal.am.Activate(LevelSpecific.S.Piku, 0);
        EngineLoop.Run(0.3f);
        StoryRig.Pad.SetButton(3, false);
        Assert.False(terminal.isOn);
        Assert.Same(terminal.mat_iconFalse, terminal.renderer_icon.sharedMaterial);
    }
}
