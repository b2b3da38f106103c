/*
 * Kicks a villager by hand through its KickModule and checks its annoyance response. Kicks by
 * another villager are counted but start no dialogue. Every third kick by Piku starts the shared
 * "kick" line, and the third complaint plays "angry" instead. The villager then chases in Pursuit
 * with a mad face and cannot anger again. About ten seconds later it gives up and walks back near
 * its starting x. The test sets the common dialogue asset on GameManager.Common and clears it at
 * the end, because that static outlives the test.
 */
using UnityEngine;
using Xunit;

public class CharactersAnnoyanceTests : EngineTest
{
    /// <summary>
    /// A villager that cannot sleep, with a face for expressions and a kick module that records
    /// kicks without pushing the body.
    /// </summary>
    private static Villager KickableVillager(float x)
    {
        Villager villager = PikuRig.Villager(x);
        villager.canSleep = false;
        villager.expressionModule = villager.gameObject.AddComponent<ExpressionModule>();
        villager.expressionModule.face = StoryRig.Face(villager.bodyTransform);
        villager.kickModule = villager.bodyTransform.gameObject.AddComponent<KickModule>();
        villager.kickModule.rb = villager.bodyRb;
        villager.kickModule.selfTransform = villager.bodyTransform;
        villager.kickModule.ShouldAddForce = false;
        return villager;
    }

    private static void KickThrice(Villager villager, NPC kicker)
    {
        // The cast throws if the kicker is not two-legged; the first leg is used as the kicking
        // leg.
        Leg leg = ((TwoLeggedNPC)kicker).legSystem.legs[0];
        for (int i = 0; i < 3; i++)
        {
            // Each kick lands at the villager's own body position, then 0.1 s passes before the
            // next.
            villager.kickModule.CollisionWithKick(kicker, leg, villager.bodyRb.position);
            EngineLoop.Run(0.1f);
        }
    }

    /// <summary>
    /// Waits for the line to show, taps to advance, and waits until the manager stops playing.
    /// </summary>
    private static void FinishDialogue(DialogueManager manager)
    {
        EngineLoop.Run(0.3f);
        StoryRig.Tap();
        Assert.True(StoryRig.RunUntil(() => !manager.isPlaying));
    }

    [Fact]
    public void EveryThirdKickByPikuComplainsAndTheNinthMakesTheVillagerChaseThenReturn()
    {
        Piku piku = PikuRig.Build(-3f);
        DialogueManager manager = StoryRig.Dialogues();
        var common = ScriptableObject.CreateInstance<dialogueSO>();
        common.list["kick"] = StoryRig.Row(DialExpression.MAD, new[] { "Stop it" });
        common.list["angry"] = StoryRig.Row(DialExpression.MAD, new[] { "That's it!" });
        GameManager.Common.CommonDialogues = common;
        Villager villager = KickableVillager(0f);
        Villager other = KickableVillager(6f);
        EngineLoop.Run(0.5f);

        KickThrice(villager, other);
        // Three kicks from the other villager raise kickCount to 3 without a complaint.
        Assert.Equal(3, villager.kickCount);
        Assert.False(manager.isPlaying);

        KickThrice(villager, piku);
        Assert.True(manager.isPlaying);
        Assert.Equal("Stop it", manager.speechBubble.text.text);
        FinishDialogue(manager);

        KickThrice(villager, piku);
        Assert.Equal("Stop it", manager.speechBubble.text.text);
        FinishDialogue(manager);

        KickThrice(villager, piku);
        // Piku's ninth kick turns the complaint to the angry line.
        Assert.Equal("That's it!", manager.speechBubble.text.text);
        // The home position is recorded before the chase, so the return can be checked against it.
        Vector2 home = villager.bodyRb.position;
        FinishDialogue(manager);
        EngineLoop.Run(1f);
        Assert.Equal(NPC.behaviourEnum.Pursuit, villager.behaviourState);
        Assert.Equal(expressionEnum.mad, villager.CurrentExpression);
        Assert.False(villager.canAnger);

        // About 10.5 s after the angry line ends, the chase must be over and the villager back
        // within half a unit of home.
        EngineLoop.Run(9.5f);
        Assert.NotEqual(NPC.behaviourEnum.Pursuit, villager.behaviourState);
        Assert.True(villager.canAnger);
        Assert.InRange(villager.bodyRb.position.x, home.x - 0.5f, home.x + 0.5f);
        GameManager.Common.CommonDialogues = null;
    }
}
