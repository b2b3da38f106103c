using UnityEngine;

// A walking villager (PikuRig's) as a story scene holds it: its talk module's trigger is its body and
// it has a face, so that it can say scene lines; the scene may keep it asleep until the event wakes it.
public static class WalkingCast
{
    public static Villager Villager(float x, bool active = true)
    {
        Villager villager = PikuRig.Villager(x);
        villager.actionModule.TriggerCollider = (CircleCollider2D)villager.bodyCollider;
        villager.gameObject.SetActive(false);
        villager.expressionModule = villager.gameObject.AddComponent<ExpressionModule>();
        villager.expressionModule.face = StoryRig.Face(villager.bodyTransform);
        villager.gameObject.SetActive(active);
        return villager;
    }

    // The story scene around a walking Piku: the camera snapped onto it (villagers far from the view
    // fall asleep), the dialogue manager (keeping Piku's camera) and the story at this segment.
    public static void Stage(Piku piku, int segment)
    {
        PikuCamera camera = LevelSpecific.S.PikuCam;
        camera.InstantMove(piku.bodyTransform.position);
        StoryRig.Dialogues();
        LevelSpecific.S.PikuCam = camera;
        StoryRig.Story(segment);
    }
}
