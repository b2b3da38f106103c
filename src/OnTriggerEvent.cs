/*
 * Raises OnTriggerEnter or OnTriggerExit, with a debug log, when a Piku's collider enters or
 * leaves this trigger. Any other collider is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerEvent : MonoBehaviour
{
    public UnityEvent OnTriggerEnter;
    public UnityEvent OnTriggerExit;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;

        Debug.Log("Piku entered " + this, this);
        OnTriggerEnter.Invoke();
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;
        Debug.Log("Piku exited " + this, this);
        OnTriggerExit.Invoke();
    }
}
