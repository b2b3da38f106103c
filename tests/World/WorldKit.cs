using UnityEngine;
using UnityEngine.UI;

// Shared scene pieces for the world tests.
public static class WorldKit
{
    // The persistent transition module with a left-panel wipe for every effect slot but SWIPE_LEFT, which gets its own.
    public static TransitionModule Transitions()
    {
        var go = new GameObject("TransitionModule");
        go.SetActive(false);
        var module = go.AddComponent<TransitionModule>();
        module.cam = go.AddComponent<Camera>();
        var wipe = Panel(go, "Wipe");
        module.TFX_Circle = wipe;
        module.TFX_PrettyLittleCircles = wipe;
        module.TFX_HorizontalDoors = wipe;
        module.TFX_SwipeUp = wipe;
        module.TFX_SwipeDown = wipe;
        module.TFX_SwipeRight = wipe;
        module.TFX_SwipeLeft = Panel(go, "SwipeLeft");
        go.SetActive(true);
        return module;
    }

    public static TransitionFX_LeftPanel Panel(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        var panel = go.AddComponent<TransitionFX_LeftPanel>();
        panel.Panel = go.GetComponent<RectTransform>();
        panel.RefPanel = new GameObject("Ref", typeof(RectTransform)).GetComponent<RectTransform>();
        panel.RefPanel.SetParent(go.transform);
        panel.Panel_Img = go.AddComponent<Image>();
        return panel;
    }

    // The story slot in use, at the given main story segment (kept in memory, never written).
    public static void Slot(int mainStoryIndex)
    {
        if (Pikuniku.Persistence.SlotManager.S == null)
        {
            var go = new GameObject("SlotManager");
            go.SetActive(false);
            Pikuniku.Persistence.SlotManager.S = go.AddComponent<Pikuniku.Persistence.SlotManager>();
            Object.DontDestroyOnLoad(go);
        }
        Pikuniku.Persistence.SlotManager.S.currentSlot = new Pikuniku.Persistence.SlotData(0);
        Pikuniku.Persistence.SlotManager.S.currentSlot.MainStoryIndex = mainStoryIndex;
    }
}
