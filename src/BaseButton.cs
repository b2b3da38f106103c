/*
 * A two-state switch that other objects subscribe to. TurnIt_ON and TurnIt_OFF set isOn and fire
 * Event_ON or Event_OFF with an instant flag, and do nothing at all while canBeActivated is false.
 * Start records the initial state so Reset can bring the button back to it with instant set. With
 * OneUseOnly, each event's subscriber list is dropped after it fires, so listeners hear only the
 * first ON and the first OFF.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

public class BaseButton : MonoBehaviour
{
    [BoxGroup("Base button settings"), ReadOnly, FormerlySerializedAs("Activated")]
    public bool isOn;
    [BoxGroup("Base button settings")]
    public bool OneUseOnly;

    [BoxGroup("Base button settings")]
    [FormerlySerializedAs("isEnabled")]
    public bool canBeActivated = true;

    //Events
    public System.Action<bool> Event_ON;
    public System.Action<bool> Event_OFF;

    /// <summary>
    /// Captured once in Start. A Reset before Start compares against false.
    /// </summary>
    protected bool activatedOnStart;

    protected virtual void Start()
    {
        activatedOnStart = isOn;
    }

    public void TurnIt_ON(bool instant = false)
    {
        //If not enabled, we don't do anything
        if (!canBeActivated) return;

        //Basic stuff
        isOn = true;

        //Delegate event
        if (Event_ON != null)
            Event_ON(instant);

        //If One-time use then...
        if (OneUseOnly)
            Event_ON = null;
    }

    public void TurnIt_OFF(bool instant = false)
    {
        //If not enabled, we don't do anything
        if (!canBeActivated) return;

        //Basic stuff
        isOn = false;

        //Delegate event
        if (Event_OFF != null)
            Event_OFF(instant);

        //If One-time use then...
        if (OneUseOnly)
            Event_OFF = null;
    }

    public virtual void Reset()
    {
        // Reset fires only when the current state differs from the start state. For example, a
        // button that started on and is now off gets TurnIt_ON(true). If canBeActivated is false
        // that call returns early and the state stays as it is.
        if (activatedOnStart)
        {
            if (!isOn)
            {
                TurnIt_ON(true);
            }
        }
        else
        {
            if (isOn)
            {
                TurnIt_OFF(true);
            }
        }
    }

    protected virtual void OnPush_Animation(bool instant = false)
    {
    }

    protected virtual void OnUnpushed_Animation(bool instant = false)
    {
    }
}
