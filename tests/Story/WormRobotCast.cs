using UnityEngine;

// Characters of the later story scenes that the shared rigs don't build.
public static class WormRobotCast
{
    // A worm as the scene holds it: a talking NPC whose body is drawn by a line.
    public static Worm Worm(float x)
    {
        Worm worm = StoryRig.Npc<Worm>("Worm", x, false);
        worm.lineRendo = worm.gameObject.AddComponent<LineRenderer>();
        worm.faceTransform = worm.expressionModule.face.transform;
        worm.vd = worm.bodyTransform.gameObject.AddComponent<VisibilityDetector>();
        worm.actionModule.TriggerCollider = worm.bodyTransform.gameObject.AddComponent<CircleCollider2D>();
        worm.gameObject.SetActive(true);
        return worm;
    }

    // A guard robot at x, with its mouth and shaker. The engine here solves no collisions and the
    // robot has no legs to stand on, so its body floats (no gravity) and its ground rays see nothing:
    // it walks in its falling state, where the same drive forces apply and it never jumps.
    public static MayorRobot Robot(float x)
    {
        MayorRobot robot = StoryRig.Npc<MayorRobot>("Robot", x, false);
        robot.bodyTransform.position = new Vector3(x, 1f, 0f);
        robot.rayLayer = 0;
        robot.mouthRenderer = new GameObject("Mouth").AddComponent<MeshRenderer>();
        robot.mouthRenderer.sharedMaterial = new Material((Shader)null);
        robot.autoJuicer = robot.gameObject.AddComponent<AutoJuicer>();
        robot.gameObject.SetActive(true);
        return robot;
    }
}
