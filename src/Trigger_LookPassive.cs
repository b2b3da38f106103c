/*
 * Starts and stops the character's passive look at a target as a matching collider enters or
 * leaves this trigger.
 */
using UnityEngine;

//The trigger makes the character look passively toward "target"
public class Trigger_LookPassive : MonoBehaviour
{
	public Transform target;

	void OnTriggerEnter2D (Collider2D collision)
    {
        if(!collision.IsPiku())
            return;
        
        // Acts on LevelSpecific's lastAskedPiku, not on the object that owns the collider.
        LevelSpecific.S.lastAskedPiku.LookPassiveAt(target);
    }

    void OnTriggerExit2D (Collider2D collision)
    {
        if(!collision.IsPiku())
            return;
        
        LevelSpecific.S.lastAskedPiku.LookStopPassive(target);
    }
}
