/*
 * Starts an insect's cutscene when its action module activates, or switches itself off at start if
 * that insect was already collected.
 */
using UnityEngine;

public class Insect_Trigger : MonoBehaviour
{
    public Pikuniku.Achievements.Insect InsectID;
    public Insect_Scene scene;
    public GameObject particlesObj;
    public ActionModule actionModule;
    public bool shouldAdjustPitch = true;

    public void Start()
    {
        if (InsectManager.S.HasAlreadyBeenCollected(InsectID))
        {
            Desactivate();
            return;
        }

        actionModule.Event_Activation += ActionOn;
    }

    public void ActionOn(NPC npc, int param)
    {
        // The incoming value is replaced: -1 when the player is left of the insect, otherwise 1.
        param = npc.bodyRb.position.x < transform.position.x ? -1 : 1;
        StartCoroutine(InsectManager.S._Play(this, npc, param));
    }

    public void Desactivate()
    {
        actionModule.Disable();
        enabled = false;
        Destroy(particlesObj);
    }
}
