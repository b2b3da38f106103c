/*
 * Slides a description text panel horizontally toward DesiredPosition, and Hide slides it to
 * HidePosition. Update eases only x, so the y of CurrentPosition stays at its initial 30 whatever
 * y is requested.
 */
using UnityEngine;
using TMPro;

public class Inventory_ObjDescription : MonoBehaviour
{
    public RectTransform selfRect;
    public TextMeshProUGUI textContainer;

    Vector2 CurrentPosition = new Vector2(-130f, 30f);
    public Vector2 DesiredPosition = new Vector2(-130f, 30f);

    /// <summary>
    /// Off-screen target used by Hide.
    /// </summary>
    public Vector2 HidePosition = new Vector2(-300f, 30f);

    public void Hide()
    {
        SetDesiredPosition(HidePosition);
    }

    public void SetDesiredPosition(Vector2 newPosition)
    {
        DesiredPosition = newPosition;
        enabled = true;
    }

    public void SetText(string newText)
    {
        textContainer.text = newText;
    }

    public void Setup(Vector2 newPosition, string newText)
    {
        SetDesiredPosition(newPosition);
        SetText(newText);
        enabled = true;
    }

    public void Update()
    {
        // Disables without snapping, so the resting x can differ from the target by up to 0.05.
        if (!MathHelpers.Approximate(CurrentPosition.x, DesiredPosition.x, 0.05f))
        {
            CurrentPosition.x = Mathf.Lerp(CurrentPosition.x, DesiredPosition.x, Time.deltaTime * 15f);
        }
        else
        {
            enabled = false;
        }
        // Written on every frame, including the one that disables the component.
        selfRect.anchoredPosition = CurrentPosition;
    }
}
