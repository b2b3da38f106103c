/*
 * Sits on a renderer's GameObject and relays the renderer's OnBecameVisible / OnBecameInvisible
 * messages: isVisible follows them and Event_OnVisibilityChange tells listeners.
 */
using System;
using UnityEngine;

public class VisibilityDetector : MonoBehaviour
{
    public bool isVisible { get; private set; }

    public Action<bool> Event_OnVisibilityChange;

    void Awake()
    {
        Renderer rendo = GetComponent<Renderer>();
        if (rendo != null)
        {
            isVisible = rendo.isVisible;
        }
    }

    void OnBecameVisible()
    {
        SetVisible(true);
    }

    void OnBecameInvisible()
    {
        SetVisible(false);
    }

    void SetVisible(bool visible)
    {
        isVisible = visible;
        if (Event_OnVisibilityChange != null)
        {
            Event_OnVisibilityChange(visible);
        }
    }
}
