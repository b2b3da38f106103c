/*
 * Holds one field's corn animations. When detectTrigger is set, it starts and stops the CornEater
 * as the eater's collider enters or leaves this trigger.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CornField : MonoBehaviour {
    public CornEater_Animation[] cornAnimation;
    public bool detectTrigger;
    [ShowIf("detectTrigger", true)]
    public CornEater cornEater;
    [ShowIf("detectTrigger", true)]
    public Collider2D eaterCollider;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!detectTrigger) return;

        if (collision != eaterCollider) return;
        // The field is bound before Launch so the eater knows which field it is eating from.
        cornEater.SetCornField(this);
        cornEater.Launch();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!detectTrigger) return;

        if (collision != eaterCollider) return;

        // Leaving an older field after entering a newer one does not stop the eater.
        if (cornEater.cornField != this) return;

        cornEater.Stop();
    }


}
