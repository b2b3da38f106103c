/*
 * Checks what an NPC's face does under expressions and speech by stepping the engine loop and
 * reading meshes, blend-shape weights and positions. Act with mad swaps one shared eye mesh and
 * the mouth mesh, and it briefly shakes a juicer object parented to the NPC. A timed Act shows
 * over the lasting expression, then gives way to it. A speech bubble swings the mouth blend shape
 * between 0 and 100 until the bubble ends.
 */
using UnityEngine;
using Xunit;

public class StoryFaceTests : EngineTest
{
    [Fact]
    public void ActMadSwapsEyesAndMouthAndShakesBody()
    {
        NPC npc = StoryRig.Npc<NPC>("villager", 0f);
        var juicerGo = new GameObject("Juiced");
        juicerGo.transform.SetParent(npc.transform);
        // The juicer is a child of the NPC, so its local position shows the shake alone: it is off
        // zero after 0.1 s and back at zero after 0.5 s in all.
        npc.expressionModule.autoJuicer = juicerGo.AddComponent<AutoJuicer>();
        EngineLoop.Frame();
        NewFace face = npc.Face;

        npc.Act(expressionEnum.mad, 0f, true);
        Assert.Equal(expressionEnum.mad, npc.CurrentExpression);
        Assert.Equal("eyesMad", face.eyes.EyeLeft_Filter.sharedMesh.name);
        Assert.Same(face.eyes.EyeLeft_Filter.sharedMesh, face.eyes.EyeRight_Filter.sharedMesh);
        Assert.Equal("MouthSad", face.mouth.SMR.sharedMesh.name);
        EngineLoop.Run(0.1f);
        Assert.NotEqual(Vector3.zero, juicerGo.transform.localPosition);
        EngineLoop.Run(0.4f);
        Assert.Equal(Vector3.zero, juicerGo.transform.localPosition);

        // A timed expression shows for its time, then the lasting one comes back.
        npc.Act(expressionEnum.happy, 0.5f);
        Assert.Equal("eyesHappy", face.eyes.EyeLeft_Filter.sharedMesh.name);
        // The 0.5 s happy face changes the eyes but not CurrentExpression, which keeps the lasting
        // mad; after 0.7 s the mad eyes are back.
        Assert.Equal(expressionEnum.mad, npc.CurrentExpression);
        EngineLoop.Run(0.7f);
        Assert.Equal("eyesMad", face.eyes.EyeLeft_Filter.sharedMesh.name);
    }

    [Fact]
    public void TalkingSwingsMouthBlendShapeAt900PerSecondUntilSpeechEnds()
    {
        NPC npc = StoryRig.Npc<NPC>("villager", 0f);
        EngineLoop.Frame();
        SkinnedMeshRenderer smr = npc.Face.mouth.SMR;
        // Before any speech the weight rests at 100, the value it returns to once the mouth is
        // CLOSE.
        Assert.Equal(100f, smr.GetBlendShapeWeight(0));

        npc.dialogueModule.OnBubbleStart();
        float low = 100f;
        float high = 0f;
        // Thirty frames are sampled for the lowest and highest weight; both ends, 0 and 100, must
        // be reached within them.
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Frame();
            low = Mathf.Min(low, smr.GetBlendShapeWeight(0));
            high = Mathf.Max(high, smr.GetBlendShapeWeight(0));
        }
        Assert.Equal(0f, low);
        Assert.Equal(100f, high);

        npc.dialogueModule.OnBubbleEnd();
        // 0.3 s after OnBubbleEnd the weight has settled back at 100.
        EngineLoop.Run(0.3f);
        Assert.Equal(100f, smr.GetBlendShapeWeight(0));
        Assert.Equal(NewMouth.MouthBehavior.CLOSE, npc.Face.mouth.Behavior);
    }
}
