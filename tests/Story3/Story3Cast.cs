using UnityEngine;

// A walking villager (PikuRig's) as a story scene holds it: its talk module's trigger is its body and
// it has a face, so that it can say scene lines; the scene may keep it asleep until the event wakes it.
public static class Story3Cast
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
}
