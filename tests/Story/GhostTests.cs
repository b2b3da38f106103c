/*
 * Checks a ghost NPC's fading through the alpha of its body material and through whether its
 * action module allows interaction. MakeGhost sets the ghost up inactive with its renderers, start
 * flag and a scene dialogue, then activates it. The tests expect each fade to take about a second,
 * with talk allowed only at full alpha. A fade-out reversed by Appear must end fully visible. The
 * ghost tutorial, started at segment 5, must count as done and hide the ghost.
 */
using UnityEngine;
using Xunit;

public class StoryGhostTests : EngineTest
{
    static Ghost MakeGhost(bool startHidden)
    {
        Ghost ghost = StoryRig.Npc<Ghost>("ghost", 0f, false);
        ghost.SMR = ghost.bodyTransform.gameObject.AddComponent<SkinnedMeshRenderer>();
        // A Standard-shader material gives the test a color whose alpha it can read back after
        // each fade step.
        ghost.bodyRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
        ghost.StartHidden = startHidden;
        ghost.dialogueModule.SetDialogues("ghost1", dialogueType.SceneSpecific);
        ghost.gameObject.SetActive(true);
        return ghost;
    }

    [Fact]
    public void GhostCanBeTalkedToOnlyOnceFullyFadedIn()
    {
        Level();
        Ghost ghost = MakeGhost(true);
        EngineLoop.Frame();
        // A ghost that starts hidden has alpha 0 and refuses interaction.
        Assert.Equal(0f, ghost.bodyRenderer.sharedMaterial.color.a);
        Assert.False(ghost.actionModule.CanBeInteractedWith(null, 0));

        ghost.Appear();
        EngineLoop.Run(0.5f);
        // Halfway through the fade-in the alpha lies between 0.4 and 0.6, and talking is still
        // refused.
        Assert.InRange(ghost.bodyRenderer.sharedMaterial.color.a, 0.4f, 0.6f);
        Assert.False(ghost.actionModule.CanBeInteractedWith(null, 0));
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, ghost.bodyRenderer.sharedMaterial.color.a);
        Assert.True(ghost.actionModule.CanBeInteractedWith(null, 0));

        // Fading out takes a second too, and the ghost stops bobbing once gone.
        ghost.Disappear();
        EngineLoop.Run(0.2f);
        // Interaction is refused as soon as the fade-out is under way, not only once the ghost is
        // gone.
        Assert.False(ghost.actionModule.CanBeInteractedWith(null, 0));
        EngineLoop.Run(1f);
        Assert.Equal(0f, ghost.bodyRenderer.sharedMaterial.color.a);
        // Once faded out, the body's local position stays the same over 0.3 s.
        Vector3 still = ghost.bodyTransform.localPosition;
        EngineLoop.Run(0.3f);
        Assert.Equal(still, ghost.bodyTransform.localPosition);
    }

    [Fact]
    public void GhostCalledBackDuringItsFadeOutFadesFullyInAndStaysTalkable()
    {
        Level();
        Ghost ghost = MakeGhost(false);
        EngineLoop.Frame();

        // Appear is called half a second into the fade-out, both plain and with true; 1.2 s later
        // the alpha must be 1 and talk allowed.
        ghost.Disappear();
        EngineLoop.Run(0.5f);
        ghost.Appear();
        EngineLoop.Run(1.2f);
        Assert.Equal(1f, ghost.bodyRenderer.sharedMaterial.color.a);
        Assert.True(ghost.actionModule.CanBeInteractedWith(null, 0));

        ghost.Disappear();
        EngineLoop.Run(0.5f);
        ghost.Appear(true);
        EngineLoop.Run(1.2f);
        Assert.Equal(1f, ghost.bodyRenderer.sharedMaterial.color.a);
        Assert.True(ghost.actionModule.CanBeInteractedWith(null, 0));
    }

    [Fact]
    public void GhostTutorialPastItsSegmentsPutsTheGhostAway()
    {
        // At segment 5 the tutorial must report done within 0.1 s, deactivate its ghost and leave
        // the segment at 5.
        MainStory_Manager story = StoryRig.Story(5);
        var go = new GameObject("Tutorial");
        go.SetActive(false);
        Event_Intro_GhostTutorial ev = go.AddComponent<Event_Intro_GhostTutorial>();
        ev.ghost = MakeGhost(false);
        go.SetActive(true);
        EngineLoop.Run(0.1f);
        Assert.True(ev.IsDone());
        Assert.False(ev.ghost.gameObject.activeSelf);
        Assert.Equal(5, story.CurrentSegment);
    }
}
