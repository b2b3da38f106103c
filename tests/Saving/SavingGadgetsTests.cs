/*
 * Tests four small pieces around saving and UI: the achievement factory's choice of backend, the
 * saving icon's timing under a zero time scale, the position indicator's capsule pool, and the
 * loading bar's fill, close and relaunch. Each builds its component with hand-set fields, drives
 * it with engine frames or direct calls and checks the fields it moves.
 */
using Pikuniku.Achievements;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SavingGadgetsTests : SaveTest
{
    // An empty factory field makes the dummy backend, which reports nothing as done.
    [Fact]
    public void AchievementFactoryFallsBackToTheDummy()
    {
        var prefab = Make<AchievementManagerDummy>("Dummy");
        var go = new GameObject("Factory");
        go.SetActive(false);
        var factory = go.AddComponent<AchievementManagerFactory>();
        factory.PrefabDummy = prefab;
        // On activation the factory finds no manager set, so it makes an instance of the dummy
        // prefab, parents it under itself and registers it as AchievementManager.S.
        go.SetActive(true);

        Assert.NotSame(prefab, factory.AchievementManager);
        Assert.IsType<AchievementManagerDummy>(factory.AchievementManager);
        Assert.Same(go.transform, factory.AchievementManager.transform.parent);
        Assert.Same(factory.AchievementManager, AchievementManager.S);
        // Initialise returns true while UpdateCoins(10) returns false on the dummy, and true on
        // the Gog manager below.
        Assert.True(AchievementManager.S.Initialise());
        Assert.False(AchievementManager.S.UpdateCoins(10));

        // A manager already set is kept as it is.
        var given = Make<AchievementManagerGog>();
        var go2 = new GameObject("Factory2");
        go2.SetActive(false);
        var factory2 = go2.AddComponent<AchievementManagerFactory>();
        factory2.PrefabDummy = prefab;
        factory2.AchievementManager = given;
        go2.SetActive(true);
        Assert.Same(given, factory2.AchievementManager);
        Assert.True(given.UpdateCoins(10));
    }

    // A save shows the icon, which stays up for the 2.5 s cooldown after Stop, counted in unscaled time.
    [Fact]
    public void SavingLogoStaysForItsCooldownInUnscaledTime()
    {
        var transition = Make<TransitionModule>();
        var go = new GameObject("SavingLogo");
        go.AddComponent<RectTransform>();
        var logo = go.AddComponent<SavingLogo>();
        logo.transitionModule = transition;
        logo.cam = new GameObject("Cam").AddComponent<Camera>();
        logo.recto = go.GetComponent<RectTransform>();
        logo.img = go.AddComponent<Image>();
        logo.positionOnHide = new Vector2(0f, -100f);
        logo.positionOnShow = new Vector2(0f, 50f);
        EngineLoop.Frame();
        Assert.False(logo.enabled);

        // With the time scale at zero, scaled time stands still, so any movement and hiding seen
        // below come from unscaled time.
        GameManager.timeScale = 0f;
        Slots().Save(new SavingParameters { CurrentSlot = true });
        Assert.True(logo.img.enabled && logo.cam.enabled);
        EngineLoop.Run(0.5f);
        // The third argument compares to 3 decimal places.
        Assert.Equal(logo.positionOnShow.y, logo.recto.anchoredPosition.y, 3);
        EngineLoop.Run(2.0f);
        Assert.True(logo.img.enabled);
        Assert.Equal(logo.positionOnShow.y, logo.recto.anchoredPosition.y, 3);
        // The icon is still up 2.5 s after the save and gone at 3.5 s.
        EngineLoop.Run(1.0f);
        Assert.False(logo.img.enabled);
        Assert.False(logo.cam.enabled);
        Assert.Equal(logo.positionOnHide.y, logo.recto.anchoredPosition.y, 3);
    }

    // Launch takes the first free capsule and binds it to the NPC; with none free it gives null.
    [Fact]
    public void PositionIndicatorTakesTheFirstFreeCapsule()
    {
        var manager = Make<PositionIndicator_Manager>();
        manager.capsules = new PositionIndicator_Capsule[2];
        for (int i = 0; i < 2; i++)
        {
            var capsule = Make<PositionIndicator_Capsule>("Capsule" + i);
            capsule.head = new GameObject("Head").AddComponent<Image>();
            capsule.eyes = new[] { new GameObject("Eye") };
            capsule.eyes[0].SetActive(false);
            manager.capsules[i] = capsule;
        }
        // Capsule 0 is marked as in use, so the first free one is capsule 1.
        manager.capsules[0].active = true;

        var npcGo = new GameObject("Villager");
        npcGo.SetActive(false);
        var npc = npcGo.AddComponent<NPC>();
        npc.bodyTransform = new GameObject("Body").transform;
        npc.bodyRenderer = npc.bodyTransform.gameObject.AddComponent<MeshRenderer>();
        // The head takes the body material's colour, red here.
        npc.bodyRenderer.sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.red };
        EngineLoop.Frame();

        var taken = PositionIndicator_Manager.S.Launch(npc);
        Assert.Same(manager.capsules[1], taken);
        Assert.True(taken.active);
        Assert.Same(npc.bodyTransform, taken.tracktarget);
        Assert.Equal(Color.red, taken.head.color);
        Assert.True(taken.eyes[0].activeSelf);

        // Both capsules are now taken, so another launch gives null; ForceStop frees them and the
        // first capsule is picked again.
        Assert.Null(PositionIndicator_Manager.S.Launch(npc));
        manager.ForceStop();
        Assert.Same(manager.capsules[0], PositionIndicator_Manager.S.Launch(npc));
    }

    // The bar eases toward the completion at 5/s, then fills at 8/s and closes in 0.4 s.
    [Fact]
    public void LoadingBarFillsThenCloses()
    {
        var go = new GameObject("LoadingBar");
        var bar = go.AddComponent<UI_LoadingBar>();
        bar.wrapper = new GameObject("Wrapper");
        bar.wrapper.SetActive(false);
        var imgGo = new GameObject("Fill");
        bar.imgRect = imgGo.AddComponent<RectTransform>();
        bar.img = imgGo.AddComponent<Image>();
        // Launch zeroes this 300-wide size, and the fill is then read from localScale.x.
        bar.imgRect.sizeDelta = new Vector2(300f, 10f);

        bar.Launch();
        Assert.True(bar.wrapper.activeSelf);
        Assert.Equal(0f, bar.imgRect.sizeDelta.x);
        bar.SetCompletion(0.5f);
        EngineLoop.Frame();
        float first = bar.imgRect.localScale.x;
        // One 1/60 s frame easing at 5/s toward 0.5 gives 0.5 × 5 / 60 ≈ 0.042, with 10% leeway
        // either way.
        Assert.InRange(first, 0.5f * 5f / 60f * 0.9f, 0.5f * 5f / 60f * 1.1f);
        EngineLoop.Run(2f);
        Assert.InRange(bar.imgRect.localScale.x, 0.49f, 0.5f);

        bar.SetAsComplete();
        EngineLoop.Run(0.03f);
        // At 8/s, 0.03 s starting from about 0.5 adds 0.24, giving roughly 0.74, inside the 0.6 to
        // 0.99 window.
        Assert.InRange(bar.imgRect.localScale.x, 0.6f, 0.99f);
        EngineLoop.Run(0.1f);
        Assert.False(bar.isFullyDone);
        EngineLoop.Run(0.5f);
        // The remaining 0.5 fills in about 0.06 s at 8/s and closing takes 0.4 s, so the end falls
        // between the 0.13 s and 0.63 s checks.
        Assert.True(bar.isFullyDone);
        Assert.False(bar.img.enabled);
        Assert.Equal(0f, bar.imgRect.localScale.y, 3);
    }

    // A bar launched again after it closed fills again instead of closing at once.
    [Fact]
    public void LoadingBarLaunchedAgainFillsAgain()
    {
        var go = new GameObject("LoadingBar");
        var bar = go.AddComponent<UI_LoadingBar>();
        bar.wrapper = new GameObject("Wrapper");
        var imgGo = new GameObject("Fill");
        bar.imgRect = imgGo.AddComponent<RectTransform>();
        bar.img = imgGo.AddComponent<Image>();

        bar.Launch();
        bar.SetAsComplete();
        EngineLoop.Run(1f);
        Assert.True(bar.isFullyDone);

        bar.Launch();
        bar.SetCompletion(0.5f);
        EngineLoop.Run(0.5f);
        // Relaunched, the bar is not done again, its image is back on and its height scale is
        // reset to 1.
        Assert.False(bar.isFullyDone);
        Assert.True(bar.img.enabled);
        Assert.Equal(1f, bar.imgRect.localScale.y);
        // Half a second of easing at 5/s toward 0.5 reaches about 0.46 at 60 frames per second.
        Assert.InRange(bar.imgRect.localScale.x, 0.4f, 0.5f);
    }
}
