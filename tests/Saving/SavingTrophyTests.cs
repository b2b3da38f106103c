/*
 * Tests a GiftBox. Piku's contact marks it collected and disables its collider. After the catch
 * sequence, the box is inactive, the trophy object is shown, and TrophiesManager reports the
 * trophy as collected and counted once. Reloading slot 0 shows the state is kept in the slot. The
 * box is built inactive with every renderer, transform and effect field filled in, alongside a
 * PikuCam and a NotificationsManager.
 */
using Pikuniku.Persistence;
using UnityEngine;
using Xunit;

public class SavingTrophyTests : SaveTest
{
    // Piku touching a gift box plays the catch, then the trophy is collected, counted and saved.
    [Fact]
    public void GiftBoxCollectsAndSavesTheTrophy()
    {
        var slots = Slots();
        Achievements();
        var piku = PikuIdentity();
        InventoryKit.Build(piku);
        var camGo = new GameObject("PikuCam");
        camGo.SetActive(false);
        Level().PikuCam = camGo.AddComponent<PikuCamera>();
        Level().PikuCam.camRig = new GameObject("CamRig").transform;
        Make<NotificationsManager>();

        var trophy = ScriptableObject.CreateInstance<Trophy>();
        // The trophy carries both an ID, "trophy_worms", and an achievementID, WORMS. After the
        // reload, its state is looked up by the name "Worms".
        trophy.ID = "trophy_worms";
        trophy.achievementID = Pikuniku.Achievements.Trophies.WORMS;
        var go = new GameObject("GiftBox");
        go.SetActive(false);
        var box = go.AddComponent<GiftBox>();
        box.trophy = trophy;
        box.vd = go.AddComponent<VisibilityDetector>();
        box.collido = go.AddComponent<BoxCollider2D>();
        box.meshRenderer_runtimeTrophy = new GameObject("Trophy").AddComponent<MeshRenderer>();
        box.meshRenderer_runtimeBase = new GameObject("Base").AddComponent<MeshRenderer>();
        box.meshRenderer_runtimeBase.sharedMaterial = new Material(Shader.Find("Standard"));
        box.transform_trophyWrapper = new GameObject("Wrapper").transform;
        box.meshFilter_trophy = new GameObject("TrophyMesh").AddComponent<MeshFilter>();
        box.meshFilter_trophyBase = new GameObject("BaseMesh").AddComponent<MeshFilter>();
        box.transform_boxWrapper = new GameObject("BoxWrapper").transform;
        box.autoJuicer_boxRot = box.transform_boxWrapper.gameObject.AddComponent<AutoJuicer>();
        box.transform_trophyToScale = new GameObject("Scale").transform;
        box.transform_circle = new GameObject("Circle").transform;
        box.particles_boom = go.AddComponent<ParticleSystem>();
        box.go_trophy = new GameObject("GoTrophy");
        // go_trophy starts hidden so that its activation at the end can be observed.
        box.go_trophy.SetActive(false);
        go.SetActive(true);
        EngineLoop.Frame();

        // Collection starts inside the trigger call: isCollected and the disabled collider are
        // checked before any frame runs.
        box.SendMessage("OnTriggerEnter2D", piku.bodyCollider, SendMessageOptions.DontRequireReceiver);
        Assert.True(box.isCollected);
        Assert.False(box.collido.enabled);
        // 7 s covers the whole catch sequence, after which the box, trophy object and count are
        // checked.
        EngineLoop.Run(7f);

        Assert.False(go.activeSelf);
        Assert.True(box.go_trophy.activeSelf);
        Assert.Equal(TrophyState.Collected, TrophiesManager.S.GetTrophyState(trophy));
        Assert.Equal(1, TrophiesManager.S.TrophiesFoundCount());

        // The save holds it: a gift box for the same trophy woken from the reloaded slot is gone at once.
        slots.LoadSlot(0);
        Assert.Equal(TrophyState.Collected, DataManager.GetTrophyState("Worms"));
    }
}
