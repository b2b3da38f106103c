/*
 * Base class for objects that a BaseButton drives. It holds the main button, any extra buttons and
 * the debug drawing settings. In the editor, OnDrawGizmos calls the virtual GizmosUpdate, which
 * subclasses extend, and that draws a link from the main button to this object through
 * Gizmos_ButtonLink when Debug is on.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ActivableByButton : MonoBehaviour
{
    /// <summary>
    /// Assign a button to toggle between a up and down position.
    /// </summary>
    [BoxGroup("Button parameters")]
    public BaseButton button;

    [BoxGroup("Button parameters")]
    public BaseButton[] additionalButtons;

    [BoxGroup("Button parameters")]
    [Space]
    [Header("Debug")]
    public bool Debug;

    [BoxGroup("Button parameters"), ShowIf("Debug")]
    public PribezaHelpers.LineTypeEnum LineType = PribezaHelpers.LineTypeEnum.Dashed;
    [BoxGroup("Button parameters"), ShowIf("Debug")]
    public Color DebugColor = Color.white;

    public virtual void Reset()
    {
    }

    public void Gizmos_ButtonLink(BaseButton button)
    {
        // Arrow and Dashed pass DebugColor and a size of 1 to GizmosX. Only Simple sets
        // Gizmos.color itself, and that color stays set for any later gizmo calls.
        switch (LineType)
        {
            case PribezaHelpers.LineTypeEnum.Arrow:
                GizmosX.DrawPointingArrow(button.transform.position, transform.position, 1f, DebugColor);
                break;
            case PribezaHelpers.LineTypeEnum.Dashed:
                GizmosX.DrawDashedLine(button.transform.position, transform.position, 1f, DebugColor);
                break;
            case PribezaHelpers.LineTypeEnum.Simple:
                Gizmos.color = this.DebugColor;
                Gizmos.DrawLine(button.transform.position, transform.position);
                break;
            default:
                break;
        }
    }

    public virtual void GizmosUpdate()
    {
        // The early return skips only the base link. A subclass override that draws after calling
        // base.GizmosUpdate still draws with Debug off.
        if (!Debug) return;

        //Main button link
        if (button)
            Gizmos_ButtonLink(button);
    }

    public void OnDrawGizmos()
    {
        GizmosUpdate();
    }
}
