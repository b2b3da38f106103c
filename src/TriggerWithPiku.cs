/*
 * Tracks whether the character is inside this trigger and forwards each enter or exit to
 * subscribers, passing LevelSpecific's lastAskedPiku.
 */
using System;
using UnityEngine;

public class TriggerWithPiku : MonoBehaviour
{
	/// <summary>
	/// Enters minus exits, so a character with several colliders stays inside until the last one
	/// leaves.
	/// </summary>
	int insideCount = 0;
	public bool isInside => insideCount > 0;

	public System.Action<Piku> Event_OnTriggerEnter;
	public System.Action<Piku> Event_OnTriggerExit;

	void OnTriggerEnter2D(Collider2D collision)
    {
        if(!collision.IsPiku())
            return;
        
		insideCount++;

		if(Event_OnTriggerEnter != null)
			Event_OnTriggerEnter(LevelSpecific.S.lastAskedPiku);
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;
		
		insideCount--;
		// Keeps the count from going negative, for example after Reset was called while inside.
		if(insideCount < 0)
			insideCount = 0;
        
        if(Event_OnTriggerExit != null)
			Event_OnTriggerExit(LevelSpecific.S.lastAskedPiku);
    }

	/// <summary>
	/// Clears the count without raising the exit event.
	/// </summary>
	public void Reset()
	{
		insideCount = 0;
	}
}
