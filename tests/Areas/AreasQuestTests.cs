/*
 * Runs the wizard quest across two visits and two save/load round trips. A helper builds the
 * wizard event script while inactive, so its fields are set before it starts. A fresh instance is
 * built for the second visit so that it starts against the reloaded state. On the first visit,
 * talking starts the quest and launches FindTooth. After a reload, a visit with the tooth
 * completes FindTooth, launches GiveTooth and installs a custom dialogue coroutine that takes the
 * tooth and gives the arms hat. A final round trip checks that the completed quest survives with
 * nothing left in progress.
 */
using Pikuniku.Persistence;
using Pikuniku.Quest;
using UnityEngine;
using Xunit;

public class AreasQuestTests : EngineTest
{
    static Event_MountainVillage_Wizard WizardScript(Villager wizard, QuestObject questObj, Inventory_Object tooth, HatSO arms)
    {
        var go = new GameObject("Event_Wizard");
        // The object is kept inactive while the fields are assigned, so the script's startup sees
        // the wizard, quest and items.
        go.SetActive(false);
        var script = go.AddComponent<Event_MountainVillage_Wizard>();
        script.piku = LevelSpecific.S.Piku;
        script.wizard = wizard;
        script.questObj = questObj;
        script.obj_tooth = tooth;
        script.hat_arms = arms;
        go.SetActive(true);
        return script;
    }

    static dialogueSO Sheet()
    {
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        foreach (string id in new[] { "wizard1", "wizardReminder", "wizard2", "wizard3", "wizard4", "wizard5", "wizardDone" })
        {
            sheet.list[id] = StoryRig.Row(DialExpression.HAPPY, new[] { id });
        }
        return sheet;
    }

    [Fact]
    public void TheWizardQuestStartsOnTalkingCompletesThroughItsTasksAndStaysCompleteAfterSaveAndLoad()
    {
        LevelSpecific level = AreasKit.Scene();
        DialogueManager dialogues = StoryRig.Dialogues();
        level.SceneDialogues = Sheet();
        AreasKit.Slots();
        var tooth = InventoryItemKit.Item("Tooth", 31);
        InventoryManager inventory = AreasKit.Inventory(tooth);
        AreasKit.InventoryAnimations(inventory);
        new GameObject("Achievements").AddComponent<Pikuniku.Achievements.AchievementManagerSteam>();
        new GameObject("Quests").AddComponent<QuestManager>();
        var questObj = ScriptableObject.CreateInstance<QuestObject>();
        questObj.ID = "Wizard";
        questObj.Tasks.Add(new QuestObject.TaskDefinition { ID = "FindTooth" });
        questObj.Tasks.Add(new QuestObject.TaskDefinition { ID = "GiveTooth" });
        var arms = InventoryKit_Hat("Arms", 77);
        // The hat database holds the inventory's null hat plus the arms hat, and the dictionaries
        // are rebuilt so lookups find the new hat.
        inventory.HatsDatabase.hats = new[] { inventory.NullHat, arms };
        inventory.MakeDictionaries();

        Villager wizard = PikuRig.Villager(3f);
        wizard.canSleep = false;
        wizard.expressionModule = wizard.gameObject.AddComponent<ExpressionModule>();
        wizard.expressionModule.face = StoryRig.Face(wizard.bodyTransform);
        var script = WizardScript(wizard, questObj, tooth, arms);
        EngineLoop.Run(0.5f);
        Assert.Null(QuestManager.S[questObj]);
        Assert.Empty(QuestManager.S.InProgress);

        // Talking to the wizard starts the quest; without the tooth it waits on FindTooth.
        wizard.hasAlreadyTalked = true;
        EngineLoop.Frame();
        Quest quest = QuestManager.S[questObj];
        Assert.NotNull(quest);
        Assert.Equal(new[] { "Wizard" }, QuestManager.S.InProgress.ConvertAll(q => q.ID).ToArray());
        Assert.True(quest["FindTooth"].Launched);
        Assert.False(quest["FindTooth"].IsComplete());
        Assert.True(script.IsDone());

        // The next visit, with the tooth: FindTooth completes and the wizard takes it.
        SlotManager.S.Save(level.Save_AtRuntime);
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        Assert.Single(QuestManager.S.InProgress);
        inventory.Object_Add(tooth, "tooth_mine");
        // Clearing the talked flag makes the wizard count as not yet spoken to on this visit.
        wizard.hasAlreadyTalked = false;
        script = WizardScript(wizard, questObj, tooth, arms);
        EngineLoop.Frame();
        quest = QuestManager.S[questObj];
        Assert.True(quest["FindTooth"].IsComplete());
        Assert.True(quest["GiveTooth"].Launched);
        Assert.NotNull(wizard.dialogueModule.customCoroutineDial);

        // Possession is checked right after the coroutine starts, before any frame runs, so the
        // tooth must be taken at the very start of the coroutine.
        wizard.StartCoroutine(wizard.dialogueModule.customCoroutineDial(level.Piku));
        Assert.False(inventory.Object_CheckForTypePossession(tooth));
        // At most 60 half-second steps, tapping after each one, until the whole quest completes.
        for (int i = 0; i < 60 && !quest.IsComplete(); i++)
        {
            EngineLoop.Run(0.5f);
            StoryRig.Tap();
        }
        Assert.True(quest.IsComplete());
        Assert.True(quest["GiveTooth"].IsComplete());
        Assert.Empty(QuestManager.S.InProgress);
        Assert.True(inventory.Hat_AlreadyInInventory(arms));

        SlotManager.S.Save(level.Save_AtRuntime);
        SlotManager.S.LoadSlot(SlotManager.S.SlotIndex);
        // The quest is fetched again from the manager after the reload instead of reusing the
        // earlier reference.
        Assert.True(QuestManager.S.IsQuestComplete(QuestManager.S[questObj]));
        Assert.Empty(QuestManager.S.InProgress);
    }

    static HatSO InventoryKit_Hat(string name, int id)
    {
        // Builds a bare hat asset with only a name and a unique id set.
        var hat = ScriptableObject.CreateInstance<HatSO>();
        hat.name = name;
        hat.UniqueID = id;
        return hat;
    }
}
