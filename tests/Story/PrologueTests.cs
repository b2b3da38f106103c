/*
 * Checks the prologue event from its start to the scene change. It plays the first sequence's main
 * state. When the sequence asks for dialogue, it stops the animator, types each line of the named
 * text and shows the input icon only once a line is fully out, moving to the next line on each
 * tap. After the last line the animator resumes, the text is hidden and the icon goes off. Ending
 * the event then loads the first scene from the build list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryPrologueTests : EngineTest
{
    [Fact]
    public void PrologueHoldsItsSequenceUntilEachLineIsReadThenLoadsTheFirstScene()
    {
        MenuKit.Rig();
        // The build list holds only the intro scene, which is the prologue's first scene.
        SceneManager.ClearBuild();
        SceneManager.AddToBuild("Intro");
        var go = new GameObject("Prologue");
        go.SetActive(false);
        var prologue = go.AddComponent<Event_Prologue>();
        prologue.textContainer = new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        prologue.InputImg = new GameObject("Key").AddComponent<Image>();
        prologue.fontSettings = MenuKit.Fonts();
        prologue.FirstScene = MenuKit.Scene("Intro");
        prologue.dialogueSheet = ScriptableObject.CreateInstance<dialogueSO>();
        prologue.dialogueSheet.list["intro"] = StoryRig.Row(DialExpression.NEUTRAL, new[] { "Long ago", "a village" });
        prologue.dialogueParts = new[] { new Event_Prologue.DialoguePart { TextID = "intro" } };
        var sequence = new GameObject("Sequence").AddComponent<Animator>();
        prologue.Sequences = new[] { sequence };
        go.SetActive(true);
        EngineLoop.Frame();
        Assert.Equal(Animator.StringToHash("MainSequence"), sequence.GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.False(prologue.InputImg.enabled);

        // The sequence's clip event: the clip stops while each line is typed out and waits for the dialogue button.
        prologue.WaitForDialogue(0, sequence);
        Assert.Equal(0f, sequence.speed);
        Assert.True(StoryRig.RunUntil(() => prologue.InputImg.enabled));
        Assert.Equal("Long ago", prologue.textContainer.text);
        // Eight visible characters, the full length of "Long ago", show that the line has finished
        // typing; a further second changes nothing until the tap.
        Assert.Equal(8, prologue.textContainer.maxVisibleCharacters);
        EngineLoop.Run(1f);
        Assert.Equal("Long ago", prologue.textContainer.text);

        StoryRig.Tap();
        Assert.True(StoryRig.RunUntil(() => prologue.InputImg.enabled));
        Assert.Equal("a village", prologue.textContainer.text);
        Assert.Equal(0f, sequence.speed);
        StoryRig.Tap();
        Assert.Equal(1f, sequence.speed);
        Assert.Equal(0, prologue.textContainer.maxVisibleCharacters);
        Assert.False(prologue.InputImg.enabled);

        prologue.EndIt();
        EngineLoop.Frame();
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    }
}
