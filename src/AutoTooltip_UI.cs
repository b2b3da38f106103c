/*
 * Keeps a UI image showing the sprite that input returns for one player, and refreshes it when
 * that player's controller changes. A refresh requested while the object is inactive is deferred
 * until OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoTooltip_UI : MonoBehaviour
{
    public Image img;
    public InputStruct input;

    public int playerID;

    private void OnEnable()
    {
        if (shouldUpdateWhenEnabled)
        {
            shouldUpdateWhenEnabled = false;
            RefreshSprite();
        }
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so PlayerManager.S must exist at both
        // times.
        PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;
        RefreshSprite();
    }

    private void OnDestroy()
    {
        PlayerManager.S.Event_OnControllerChanged -= OnControllerChanged;
    }

    private bool shouldUpdateWhenEnabled;
    public void RefreshSprite()
    {
        if (!isActiveAndEnabled)
        {
            shouldUpdateWhenEnabled = true;
            return;
        }

        img.sprite = input.GetSprite(playerID);
    }

    public void OnControllerChanged(int PlayerID)
    {
        if (PlayerID != playerID)
        {
            return;
        }

        RefreshSprite();
    }
}
