/*
 * Tests NPC dialogue through the full rig: typing lines, moving between lines on the dialogue
 * button, picking an answer with the horizontal axis, following the answer's result row, and
 * restoring the NPC afterwards. The same sheet is also used to check that a missing row throws and
 * that an answer whose result row does not exist ends the dialogue. A last test queues three
 * dialogues in one frame and expects them to play in order.
 */
using UnityEngine;
using Xunit;

public class StoryTalkTests : EngineTest
{
    /// <summary>
    /// "hello" offers Yes and No, but only "yes" has a row; the second test relies on "no" having
    /// none.
    /// </summary>
    static dialogueSO Sheet()
    {
        dialogueSO sheet = ScriptableObject.CreateInstance<dialogueSO>();
        sheet.list["hello"] = StoryRig.Row(DialExpression.HAPPY, new[] { "Hello there", "Pick?" }, ("Yes", "yes"), ("No", "no"));
        sheet.list["yes"] = StoryRig.Row(DialExpression.MAD, new[] { "Great" });
        return sheet;
    }

    [Fact]
    public void NpcDialogueTypesLinesOffersChoiceFollowsBranchAndRestoresNpcs()
    {
        DialogueManager manager = StoryRig.Dialogues();
        NPC npc = StoryRig.Npc<NPC>("plantHouse1", 3f);
        LevelSpecific.S.SceneDialogues = Sheet();
        npc.dialogueModule.SetDialogues("hello", dialogueType.SceneSpecific);
        EngineLoop.Frame();
        // One frame lets the modules start before the NPC is checked as interactable.
        Assert.True(npc.actionModule.CanBeInteractedWith(LevelSpecific.S.Piku, 0));

        npc.actionModule.LaunchAction(LevelSpecific.S.Piku, 0);
        EngineLoop.Frame();
        Assert.True(GameManager.dialogueIsPlaying);
        Assert.True(npc.isTalking);
        // The row's HAPPY expression shows on the NPC as happy.
        Assert.Equal(expressionEnum.happy, npc.CurrentExpression);
        Assert.Equal("Hello there", manager.speechBubble.text.text);

        // One letter every 0.015 s: at 60 frames a second, a letter a frame.
        EngineLoop.Run(0.1f);
        // 0.1 s is about 6 frames, and the range 3 to 8 allows for typing starting a frame or two
        // late.
        Assert.InRange(manager.speechBubble.text.maxVisibleCharacters, 3, 8);
        EngineLoop.Run(0.2f);
        // 11 is the length of "Hello there".
        Assert.Equal(11, manager.speechBubble.text.maxVisibleCharacters);
        Assert.True(manager.dialogueKey.isOpen);

        StoryRig.Tap();
        Assert.Equal("Pick?", manager.speechBubble.text.text);
        EngineLoop.Run(0.2f);
        // Tapping once the last line is typed opens the choice bubble on the first answer.
        StoryRig.Tap();
        EngineLoop.Frame();
        Assert.Equal("Yes", manager.choiceBubble.text.text);

        // Right goes to "No", right again wraps round to "Yes".
        StoryRig.Pad.SetAxis(0, 1f);
        EngineLoop.Frame();
        StoryRig.Pad.SetAxis(0, 0f);
        EngineLoop.Run(0.5f);
        // Two answers: right from "Yes" goes to "No", and right again wraps to "Yes".
        Assert.Equal("No", manager.choiceBubble.text.text);
        StoryRig.Pad.SetAxis(0, 1f);
        EngineLoop.Frame();
        StoryRig.Pad.SetAxis(0, 0f);
        EngineLoop.Run(0.5f);
        Assert.Equal("Yes", manager.choiceBubble.text.text);

        StoryRig.Tap();
        EngineLoop.Frame();
        // Answer 0 ("Yes") leads to the "yes" row, whose MAD expression shows as mad.
        Assert.Equal(0, manager.LastChoice);
        Assert.Equal("Great", manager.speechBubble.text.text);
        Assert.Equal(expressionEnum.mad, npc.CurrentExpression);
        EngineLoop.Run(0.2f);
        StoryRig.Tap();

        // The dialogue must end within RunUntil's default 5 s.
        Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
        Assert.False(GameManager.dialogueIsPlaying);
        Assert.False(npc.isTalking);
        Assert.True(npc.hasAlreadyTalked);
        Assert.True(npc.dialogueModule.alreadyTalkedOnce);
        // Once finished, the NPC is marked as having talked and its expression goes back to none.
        Assert.Equal(expressionEnum.none, npc.CurrentExpression);
        Assert.False(manager.IsInDialogue(npc));
    }

    [Fact]
    public void MissingRowThrowsAndAChoiceLeadingNowhereEndsTheDialogue()
    {
        DialogueManager manager = StoryRig.Dialogues();
        NPC npc = StoryRig.Npc<NPC>("villager", 3f);
        LevelSpecific.S.SceneDialogues = Sheet();
        EngineLoop.Frame();
        // Assert.Throws needs exactly System.Exception for an ID that is not in the sheet.
        Assert.Throws<System.Exception>(() => manager.LaunchDialogue(new dialogueSegment("nope"), npc.dialogueModule));

        npc.StartDialogue(new dialogueSegment("hello"), null);
        // The first tap moves to "Pick?" and the second opens the choices; each waits 0.3 s so the
        // line is typed first.
        for (int i = 0; i < 2; i++)
        {
            EngineLoop.Run(0.3f);
            StoryRig.Tap();
        }
        EngineLoop.Frame();
        // The negative side of axis 0 steps left from "Yes" and wraps to "No".
        StoryRig.Pad.SetNegativeButton(0, true);
        EngineLoop.Frame();
        StoryRig.Pad.SetNegativeButton(0, false);
        EngineLoop.Run(0.5f);
        Assert.Equal("No", manager.choiceBubble.text.text);
        StoryRig.Tap();
        // "no" has no row, so picking it ends the dialogue with the bubble still holding "Pick?".
        Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
        Assert.Equal(1, manager.LastChoice);
        Assert.Equal("Pick?", manager.speechBubble.text.text);
        Assert.False(GameManager.dialogueIsPlaying);
        Assert.False(npc.isTalking);
    }
    [Fact]
    public void ThreeDialoguesLaunchedTogetherPlayOneAfterAnother()
    {
        DialogueManager manager = StoryRig.Dialogues();
        NPC npc = StoryRig.Npc<NPC>("villager", 3f);
        LevelSpecific.S.SceneDialogues = ScriptableObject.CreateInstance<dialogueSO>();
        string[] said = { "One", "Two", "Three" };
        foreach (string line in said)
        {
            LevelSpecific.S.SceneDialogues.list[line] = StoryRig.Row(DialExpression.NEUTRAL, new[] { line });
        }
        EngineLoop.Frame();
        foreach (string line in said)
        {
            // All three are launched in one frame; the loop below expects them to play in launch
            // order, each shown only after the previous one is tapped away.
            manager.LaunchDialogue(new dialogueSegment(line), npc.dialogueModule);
        }
        foreach (string line in said)
        {
            Assert.True(StoryRig.RunUntil(() => manager.speechBubble.text.text == line));
            EngineLoop.Run(0.2f);
            StoryRig.Tap();
        }
        Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
        Assert.False(GameManager.dialogueIsPlaying);
    }
}
