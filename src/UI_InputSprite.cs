/*
 * Shows the input sprite for one player's input, refreshing the image only when the
 * controller-changed event names this object's playerID; the subscription is removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InputSprite : MonoBehaviour
{
	public Image img;
	[Space]
	public int playerID;
	public InputStruct input;

	private void SetSprite()
	{
		img.sprite = PlayerManager.S.GetPlayer(playerID).GetInputSprite(input);
	}

	void Start ()
	{
		PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;
	}

	void OnControllerChanged (int playerID)
	{
		if(playerID != this.playerID)
			return;

		SetSprite();
	}

	void OnDestroy ()
	{
		PlayerManager.S.Event_OnControllerChanged -= OnControllerChanged;
	}
}
