/*
 * Base menu panel: PanelUpdate first runs the overridable CustomPanelUpdate hook, then invokes
 * OnBackButton when back is allowed, the CanvasGroup is interactable and the first player's
 * Rewired button 37 is pressed this frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_MenuPanel : MonoBehaviour {
	public UI_PauseMenu manager;

	[Space]
	public GameObject FullGameObject;
	public GameObject toSelectFirst;
	public RectTransform selfRect;
	public Canvas selfCanvas;
	public CanvasGroup canvasGroup;

	public UnityEvent OnEnableEvent;
	public UnityEvent OnDisableEvent;
	public UnityEvent OnPreEnableEvent;
	public UnityEvent OnBackButton;

	public bool allowBackButton;
	public UI_MenuPanel panelOnBack;
	public int panelOnBack_position = -1;

	public void PanelUpdate()
	{
		CustomPanelUpdate();

		if(!allowBackButton)
		return;

		// The hook above runs even when back is disabled or the group is non-interactable.
		if(!canvasGroup.interactable)
		return;

		if(PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(37))
		{
			OnBackButton.Invoke();
		}
	}

	public virtual void CustomPanelUpdate()
	{
	}

	public void ForceSelectObject(GameObject gameObject)
	{
		EventSystem.current.SetSelectedGameObject(gameObject);
	}
}
