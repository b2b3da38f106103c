/*
 * Links hover to selection. Pointer enter selects this object unless the EventSystem is already
 * mid-selection. On deselect a pointer exit is sent to the Selectable, which clears its hover
 * highlight.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class HighlightFix : MonoBehaviour, IPointerEnterHandler, IDeselectHandler
{
    Selectable _selectable;
    /// <summary>
    /// Looks up the Selectable lazily and caches it after the first use.
    /// </summary>
    Selectable selectable
    {
        get
        {
            if (!_selectable)
            {
                _selectable = GetComponent<Selectable>();
            }
            return _selectable;
        }
    }

    public void OnDeselect(BaseEventData eventData) => selectable.OnPointerExit(null);

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject(gameObject);
    }
}
