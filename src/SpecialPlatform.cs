/*
 * A platform that counts Piku contacts and raises activation and deactivation events.
 * LevelSpecific passes enter and exit calls, together with the collider, to CheckEnter and
 * CheckExit, which act only when the collider is this platform's own. With OneTimeOnly, the events
 * stop after the first activation while the count keeps updating.
 */
using UnityEngine;

public class SpecialPlatform : MonoBehaviour
{
    public bool OneTimeOnly;
    bool alreadyActivated = false;

    [ReadOnly]
    public int onIt;

    public Collider2D collido;
    public System.Action<Piku> ActivationEvent;
    public System.Action<Piku> DeactivationEvent;

    public bool hasNPCOnIt
    {
        get
        {
            if (onIt > 0) return true;
            return false;
        }
    }

    public void Start()
    {
        this.Register();
    }

    void OnActivation(Piku piku)
    {
        // The count changes before the one-time gate, so hasNPCOnIt stays accurate after the
        // events stop.
        onIt++;

        if (OneTimeOnly && alreadyActivated) return;
        if (ActivationEvent != null) ActivationEvent(piku);
        alreadyActivated = true;
    }

    void OnDeactivation(Piku piku)
    {
        this.onIt--;
        // The first activation sets alreadyActivated, so with OneTimeOnly, DeactivationEvent is
        // never raised.
        if (OneTimeOnly && alreadyActivated) return;
        if (DeactivationEvent != null) DeactivationEvent(piku);
    }

    void Register()
    {
        LevelSpecific.S.RegisterSpecialPlatform(this.collido, this);
    }

    public void CheckEnter(Piku piku, Collider2D collido)
    {
        if (collido != this.collido) return;
        OnActivation(piku);
    }

    public void CheckExit(Piku piku, Collider2D collido)
    {
        if (collido != this.collido) return;

        OnDeactivation(piku);
    }

    private void OnDestroy()
    {
        // Unregisters only at runtime, so destroying the object in the editor does not touch
        // LevelSpecific.
        if (Application.isPlaying) Unregister();
    }

    public void Unregister()
    {
        // Skips unregistering when LevelSpecific.S is null or already destroyed.
        if (!LevelSpecific.S) return;

        LevelSpecific.S.UnregisterSpecialPlatform(this);
    }
}
