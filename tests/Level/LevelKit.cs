/*
 * Scene returns the existing LevelSpecific or creates one. It adds the sound system and an
 * orthographic PikuCamera only where they are missing, so calling it again reuses what is there.
 */
using UnityEngine;

// The scene singletons the level mechanisms call into: LevelSpecific, the world sound system and Piku's camera.
public static class LevelKit
{
    public static LevelSpecific Scene()
    {
        var level = LevelSpecific.S != null ? LevelSpecific.S : new GameObject("LevelSpecific").AddComponent<LevelSpecific>();
        if (GameManager.SoundSystem == null)
        {
            StoryRig.Sound();
        }
        if (level.PikuCam == null)
        {
            var camGo = new GameObject("PikuCam");
            camGo.SetActive(false);
            // The camera object stays inactive until trueCamTransform and camComp are set.
            level.PikuCam = camGo.AddComponent<PikuCamera>();
            level.PikuCam.trueCamTransform = new GameObject("TrueCam").transform;
            level.PikuCam.camComp = camGo.AddComponent<Camera>();
            level.PikuCam.camComp.orthographic = true;
            camGo.SetActive(true);
        }
        return level;
    }
}
