/*
 * Drives the play-rock scene from start to finish. It builds a level with dialogue rows, an
 * inventory that knows an apple type, achievement and quest managers and a three-task quest. It
 * then wires a talking rock, a breakable rock, a table platform and the scene script, and
 * activates that script last. The test follows the order the script needs: the breakable rock is
 * destroyed, which enables the door, and the table is stepped on, which swaps the good table for
 * the broken one. Dialogue is tapped through until the quest exists, and a kick at each of the
 * three hide points finishes one task, ending with the apple and the trophy.
 */
using Pikuniku.Quest;
using UnityEngine;
using Xunit;
using Vector2 = UnityEngine.Vector2;

public class AreasPlayRockTests : EngineTest
{
    // Runs and taps the dialogue button until the condition holds (at most 30 s); whether it held.
    static bool TalkUntil(System.Func<bool> condition)
    {
        // At most 60 steps of half a second each gives the 30 s cap. The condition is checked
        // before each step, so a condition that already holds costs no time. It is checked once
        // more after the loop, so the result reflects the final state even when the cap is hit.
        for (int i = 0; i < 60 && !condition(); i++)
        {
            EngineLoop.Run(0.5f);
            // Each tap advances any open dialogue, so scripted conversations do not stall while
            // waiting for input.
            StoryRig.Tap();
        }
        return condition();
    }

    [Fact]
    public void TheRockHidesThreeTimesEachKickCompletesATaskAndTheLastGivesTheApple()
    {
        LevelSpecific level = AreasKit.Scene();
        StoryRig.Dialogues();
        level.SceneDialogues = ScriptableObject.CreateInstance<dialogueSO>();
        // Every dialogue key the scene may ask for gets a one-line row whose text is its own key.
        foreach (string id in new[] { "playRock_firstEncounter", "playRock_Found1", "playRock_Found2", "playRock_Found3", "playRock_isDone" })
        {
            level.SceneDialogues.list[id] = StoryRig.Row(DialExpression.HAPPY, new[] { id });
        }
        AreasKit.Slots();
        Inventory_Object apple = InventoryItemKit.Item("Apple", 12);
        InventoryManager inventory = AreasKit.Inventory(apple);
        AreasKit.InventoryAnimations(inventory);
        new GameObject("Achievements").AddComponent<Pikuniku.Achievements.AchievementManagerSteam>();
        new GameObject("Quests").AddComponent<QuestManager>();
        var questObj = ScriptableObject.CreateInstance<QuestObject>();
        questObj.ID = "PlayRock";
        // These task ids must match the ones the assertions later look up through the quest
        // indexer.
        foreach (string id in new[] { "FindRock1", "FindRock2", "FindRock3" })
        {
            questObj.Tasks.Add(new QuestObject.TaskDefinition { ID = id });
        }

        TalkingRock rock = StoryRig.Npc<TalkingRock>("TalkingRock", 3f);
        // The kick module sits on the rock's body and drives its body rigidbody. The kicks below
        // therefore act on the same rigidbody whose position is compared with the hide points.
        rock.kickModule = rock.bodyTransform.gameObject.AddComponent<KickModule>();
        rock.kickModule.rb = rock.bodyRb;

        var breakGo = new GameObject("BreakableRock");
        // The object stays inactive while its fields are filled, so its component starts only once
        // the references exist. The table and the scene script are built the same way.
        breakGo.SetActive(false);
        var breakRock = breakGo.AddComponent<BreakableRock>();
        breakRock.meshRenderer = breakGo.AddComponent<MeshRenderer>();
        breakRock.meshTransform = breakGo.transform;
        breakRock.collido = breakGo.AddComponent<BoxCollider2D>();
        breakRock.km = breakGo.AddComponent<KickModule>();
        breakRock.km.rb = breakGo.AddComponent<Rigidbody2D>();
        breakGo.SetActive(true);

        var tableGo = new GameObject("Table");
        tableGo.SetActive(false);
        var table = tableGo.AddComponent<SpecialPlatform>();
        table.collido = tableGo.AddComponent<BoxCollider2D>();
        tableGo.SetActive(true);

        var go = new GameObject("PlayRock");
        go.SetActive(false);
        var script = go.AddComponent<MountainVillage_PlayRock>();
        script.questObj = questObj;
        script.breakRock = breakRock;
        script.talkingRock = rock;
        script.tablePlatform = table;
        var doorGo = new GameObject("Door");
        var doorTrigger = doorGo.AddComponent<CircleCollider2D>();
        doorTrigger.isTrigger = true;
        script.door = doorGo.AddComponent<ActionModule>();
        script.door.TriggerCollider = doorTrigger;
        script.HidePosition1 = AreasKit.Point("Hide1", new Vector2(10f, 2f));
        script.HidePosition2 = AreasKit.Point("Hide2", new Vector2(20f, 3f));
        script.HidePosition3 = AreasKit.Point("Hide3", new Vector2(30f, 4f));
        script.GoodTable = new GameObject("GoodTable");
        script.BrokenTable = new GameObject("BrokenTable");
        script.BrokenTable.SetActive(false);
        script.tableParticles = tableGo.AddComponent<ParticleSystem>();
        script.Apple = apple;
        script.gameobject_trophy = new GameObject("Trophy");
        script.gameobject_trophy.SetActive(false);
        // Activating only here lets the scene script start with every reference already assigned.
        go.SetActive(true);
        EngineLoop.Run(0.5f);

        // The rock must break, then the table be stepped on, before the game starts.
        Assert.False(script.door.enabled);
        // Marking the breakable rock as destroyed is all the script needs to enable the door on
        // the next frame.
        breakRock.isDestroyed = true;
        EngineLoop.Frame();
        Assert.True(script.door.enabled);
        table.CheckEnter(level.Piku, table.collido);
        EngineLoop.Frame();
        Assert.False(script.GoodTable.activeSelf);
        Assert.True(script.BrokenTable.activeSelf);
        // The quest is only registered with the manager after the dialogue that follows the table.
        // Until then the indexer returns null.
        Assert.True(TalkUntil(() => QuestManager.S[questObj] != null));
        Quest quest = QuestManager.S[questObj];

        // FindRock1: the rock hides at HidePosition1 and a kick finds it.
        Assert.True(StoryRig.RunUntil(() => rock.bodyRb.position == (Vector2)script.HidePosition1.position, 1f));
        Assert.True(quest["FindRock1"].Launched);
        EngineLoop.Run(0.5f);
        // Waiting half a second first shows that time alone does not complete the task; only the
        // kick below does.
        Assert.False(quest["FindRock1"].IsComplete());
        rock.kickModule.Event_Kicked(level.Piku, rock.bodyRb.position, Vector2.right);
        Assert.True(TalkUntil(() => quest["FindRock1"].IsComplete()));

        Assert.True(StoryRig.RunUntil(() => rock.bodyRb.position == (Vector2)script.HidePosition2.position, 1f));
        rock.kickModule.Event_Kicked(level.Piku, rock.bodyRb.position, Vector2.right);
        Assert.True(TalkUntil(() => quest["FindRock2"].IsComplete()));

        Assert.True(StoryRig.RunUntil(() => rock.bodyRb.position == (Vector2)script.HidePosition3.position, 1f));
        // The apple is absent before the last kick, so the later check shows the reward came from
        // that kick.
        Assert.False(inventory.Object_CheckForTypePossession(apple));
        rock.kickModule.Event_Kicked(level.Piku, rock.bodyRb.position, Vector2.right);
        Assert.True(TalkUntil(() => script.IsDone()));
        Assert.True(quest["FindRock3"].IsComplete());
        Assert.True(QuestManager.S.IsQuestComplete(quest));
        // The first inventory entry's first count must read playRock_Apple, the id under which the
        // reward is added.
        Assert.Equal("playRock_Apple", inventory.ObjectInventory[0].Count[0]);
        Assert.True(script.gameobject_trophy.activeSelf);
        Assert.True(rock.canTalk);
    }
}
