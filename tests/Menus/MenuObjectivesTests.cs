/*
 * Tests the objectives panel of the pause menu. Map builds the village and forest scenes and one
 * shared text sheet. It sets the saved main-story index, wakes a two-segment main story, then
 * builds a panel with two map points and three side-quest cells. StartQuest registers quests whose
 * title ids are their own ids. The tests call Setup to fill the cells and place Piku's icon on the
 * map point of the current level's scene. They then select capsules, where index 0 is the main
 * objective and later indices are side quests in start order, and check where the flag goes.
 */
using System.Collections.Generic;
using SlotManager = Pikuniku.Persistence.SlotManager;
using Pikuniku.Quest;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using UnityEngine.UI;
using Xunit;

public class MenuObjectivesTests : SaveTest
{
    SceneSO village;
    SceneSO forest;
    staticDialSO sheet;

    /// <summary>
    /// Map sets the sheet field before Cell is called, because Cell reads that field for its
    /// labels.
    /// </summary>
    UI_MenuPanel_Objectives Map(int segment)
    {
        village = MenuKit.Scene("Village");
        forest = MenuKit.Scene("Forest");
        sheet = MenuKit.Sheet("seg0", "Wake up", "seg1", "Reach the forest",
        "q_flower", "Flowers", "t_pick", "Pick a flower", "t_give", "Give it", "q_hat", "Lost hat", "t_find", "Find the hat");
        new GameObject("SlotManager").AddComponent<SlotManager>();
        // segment picks which main-story segment the panel shows. Segment 1 is the one with a
        // target scene (the forest).
        SlotManager.S.currentSlot.MainStoryIndex = segment;
        var story = new GameObject("MainStory");
        // The story object is inactive, so Awake is called by hand only after MainStory_Obj and
        // its segments are assigned.
        story.SetActive(false);
        var manager = story.AddComponent<MainStory_Manager>();
        manager.MainStory_Obj = ScriptableObject.CreateInstance<MainStory_SO>();
        manager.MainStory_Obj.Segments = new List<MainStory_Segment>
        {
            new MainStory_Segment("start", Color.white) { LocalizationID = "seg0" },
            new MainStory_Segment("forest", Color.white) { LocalizationID = "seg1", TargetScene = forest }
        };
        manager.Awake();
        new GameObject("Quests").AddComponent<QuestManager>();

        var panel = MenuKit.Panel<UI_MenuPanel_Objectives>(Make<UI_PauseMenu>(), "objectives");
        panel.icon_Piku_rectTransform = new GameObject("piku", typeof(RectTransform)).GetComponent<RectTransform>();
        panel.icon_Piku_img = panel.icon_Piku_rectTransform.gameObject.AddComponent<Image>();
        panel.icon_flag_rectTransform = new GameObject("flag", typeof(RectTransform)).GetComponent<RectTransform>();
        panel.icon_flag_img = panel.icon_flag_rectTransform.gameObject.AddComponent<Image>();
        panel.flagRotation = panel.icon_flag_rectTransform.gameObject.AddComponent<UI_ConstantRotation>();
        panel.flagRotation.rectTransform = panel.icon_flag_rectTransform;
        panel.flagRotation.enabled = false;
        // The village point is at (10, 20) and the forest point at (50, 60). Each point matches
        // one scene.
        panel.mapPoints = new[] { Point(new Vector2(10f, 20f), village), Point(new Vector2(50f, 60f), forest) };
        panel.cell_mainObj = Cell();
        // There are three side-quest cells, so a run with fewer quests leaves the extra cells
        // hidden.
        panel.cell_sideQuests = new[] { Cell(), Cell(), Cell() };
        return panel;
    }

    static UI_MenuPanel_Objectives.MapPoint Point(Vector2 position, SceneSO scene)
    {
        var point = new UI_MenuPanel_Objectives.MapPoint();
        point.point = new GameObject("point", typeof(RectTransform)).GetComponent<RectTransform>();
        point.point.anchoredPosition = position;
        point.scenes = new[] { scene };
        return point;
    }

    UI_MenuPanel_Objectives.ObjectiveCell Cell()
    {
        var cell = new UI_MenuPanel_Objectives.ObjectiveCell();
        cell.go = new GameObject("cell", typeof(RectTransform));
        cell.autoText_Title = MenuKit.UILabel(sheet, cell.go.transform);
        cell.autoTexte_Description = MenuKit.UILabel(sheet, cell.go.transform);
        return cell;
    }

    static Quest StartQuest(string id, params QuestObject.TaskDefinition[] tasks)
    {
        var questObject = ScriptableObject.CreateInstance<QuestObject>();
        questObject.ID = id;
        // The localization id equals the quest id, so "q_flower" shows the sheet's "Flowers"
        // title.
        questObject.LocalizationID = id;
        questObject.Tasks = new List<QuestObject.TaskDefinition>(tasks);
        var quest = questObject.InstantiateQuest();
        QuestManager.S.StartQuest(quest);
        return quest;
    }

    [Fact]
    public void SetupFillsTheStoryAndQuestCellsAndPutsPikuOnItsScenesMapPoint()
    {
        var panel = Map(1);
        var flower = StartQuest("q_flower", new QuestObject.TaskDefinition { ID = "pick", LocalizationID = "t_pick" },
            new QuestObject.TaskDefinition { ID = "give", LocalizationID = "t_give", TargetScene = village });
        // Only "give" is launched on the flower quest. Its cell then shows "Give it", and its
        // target scene (the village) is what capsule 1 points at.
        flower["give"].Launch(true, false);
        StartQuest("q_hat", new QuestObject.TaskDefinition { ID = "find", LocalizationID = "t_find" });
        // With the current level in the village, Piku's icon goes on the village point at (10,
        // 20).
        Level().SceneAsset = village;

        panel.Setup();
        Assert.Equal("Reach the forest", panel.cell_mainObj.autoTexte_Description.text.text);
        Assert.Equal("Flowers", panel.cell_sideQuests[0].autoText_Title.text.text);
        Assert.Equal("Give it", panel.cell_sideQuests[0].autoTexte_Description.text.text);
        Assert.Equal("Lost hat", panel.cell_sideQuests[1].autoText_Title.text.text);
        Assert.Equal("Find the hat", panel.cell_sideQuests[1].autoTexte_Description.text.text);
        // Only two quests are started, so the third cell is hidden.
        Assert.False(panel.cell_sideQuests[2].go.activeSelf);
        Assert.True(panel.icon_Piku_img.enabled);
        Assert.Equal(new Vector2(10f, 20f), panel.icon_Piku_rectTransform.anchoredPosition);

        // Capsule 0 is segment 1, which targets the forest, so the flag appears at (50, 60) and
        // starts rotating.
        panel.OnCapsuleSelected(0);
        Assert.True(panel.icon_flag_img.enabled);
        Assert.True(panel.flagRotation.enabled);
        Assert.Equal(new Vector2(50f, 60f), panel.icon_flag_rectTransform.anchoredPosition);

        panel.OnCapsuleSelected(1);
        Assert.Equal(new Vector2(10f, 20f), panel.icon_flag_rectTransform.anchoredPosition);

        // The hat quest's task has no target scene, so the flag and its rotation are switched off.
        panel.OnCapsuleSelected(2);
        Assert.False(panel.icon_flag_img.enabled);
        Assert.False(panel.flagRotation.enabled);
    }

    [Fact]
    public void ScenesOffTheMapHideTheCursors()
    {
        var panel = Map(0);
        // "Secret" matches no map point, so Piku's icon is hidden.
        Level().SceneAsset = MenuKit.Scene("Secret");

        panel.Setup();
        Assert.Equal("Wake up", panel.cell_mainObj.autoTexte_Description.text.text);
        Assert.False(panel.icon_Piku_img.enabled);
        Assert.False(panel.cell_sideQuests[0].go.activeSelf);

        // Segment 0 has no target scene, so selecting the main objective leaves the flag hidden.
        panel.OnCapsuleSelected(0);
        Assert.False(panel.icon_flag_img.enabled);
    }
}
