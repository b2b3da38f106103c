/*
 * Connects an endpoint's ActionModule to its Zipline, forwarding each activating NPC and this
 * end's StartPoint to Zipline.Action; Start also registers the endpoint with LevelSpecific.
 */
using UnityEngine;

public class ZiplinePoint : MonoBehaviour
{
    public Zipline script;
    public int StartPoint;

    public ActionModule actionModule;

    public void Start() {
        actionModule.Event_Activation += OnActivation;

        LevelSpecific.S.RegisterZipline(this);
    }

    public void OnActivation(NPC npc, int param) {
        script.Action(StartPoint, npc);
    }
}
