/*
 * A small frog that takes Piku to another scene: talking to it (its ActionModule) holds the one who
 * asked still and starts a scene transition to Scene_ToTeleport. Without a scene set it does nothing.
 */
using UnityEngine;

public class MiniFrog : MonoBehaviour
{
    public ActionModule am;
    public SceneSO Scene_ToTeleport;
    public TransitionType transitionType = TransitionType.CIRCLE;
    public SFX_Object SFX_OnTeleport;

    private void Start()
    {
        am.Event_Activation += OnActivation;
    }

    public void OnActivation(NPC npc, int param)
    {
        if (Scene_ToTeleport == null)
            return;

        npc.BehaviorStart_StickTo(direction.none);
        am.Disable();

        if (SFX_OnTeleport != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_OnTeleport, am.SelfTransform.position);

        TransitionModule.S.teleportedByFrog = true;
        TransitionModule.S.SceneTransition_Smooth(Scene_ToTeleport, true, transitionType);
    }
}
