/*
 * Shows a floating input-prompt bubble beside the action target a player can use, in one of three
 * layouts: the input icon alone, the icon with a price, or the icon with a 3D preview of a needed
 * object or hat. Track stores the target and player, picks the layout from the action type, and on
 * first use snaps the bubble into place and enables the component. Update then follows the target
 * each frame. It grows the bubble while the player's detector still points at this target;
 * otherwise it shrinks the bubble until the component disables itself. Positions are found by
 * converting world points to camera viewport coordinates, then to canvas units measured from the
 * canvas centre.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class NewUIKeyAction : MonoBehaviour
{
	public RectTransform SpriteRect;
	public Image Img_Icon;
	public RectTransform RectTransform_Icon;

	/// <summary>
	/// Mirrors arrowImg.enabled so Arrow_Activate and Arrow_Deactivate only touch the image when
	/// the state actually changes.
	/// </summary>
	bool arrowIsActive;
	public MeshRenderer InterrogationMark;
	public RectTransform selfRect;
	public RectTransform arrowRect;
	public Image arrowImg;

	[Space]
	public Piku PikuTarget;


	//BUBBLE INFO

	[Space]
	public TextMeshProUGUI PriceTag;
	public bool hasPriceTag;
	public Transform PriceObject;
	[Space]
	public bool hasItem;
	public MeshRenderer ObjectRenderer;
	public MeshFilter ObjectFilter;
	public RectTransform ObjectRect;
	public Image ObjectBackground;
	public RectTransform ObjectWrapper;
	/// <summary>
	/// MoveToPosition uses WithObjectOffset when hasItem is set and NormalOffset otherwise, then
	/// flips or zeroes its x according to the target's TrackPosition.
	/// </summary>
	public Vector3 NormalOffset = new Vector3(50.0f, 50.0f, 0.0f);
	public Vector3 WithObjectOffset = new Vector3(70.0f, 70.0f, 0.0f);
	public Vector3 GeneralOffset = new Vector3(50.0f, 45.0f, 0.0f);
	/// <summary>
	/// Icon anchored position: Pos_IconNormal for the plain and price layouts, Pos_IconWithObject
	/// for the object layout.
	/// </summary>
	public Vector2 Pos_IconNormal = Vector2.zero;
	public Vector2 Pos_IconWithObject = new Vector2(40.0f, 40.0f);
	/// <summary>
	/// SetIcon picks one of these sizes from the player's isKeyboard flag.
	/// </summary>
	public Vector2 Size_IconForKeyboard = new Vector2(40.0f, 40.0f);
	public Vector2 Size_IconForGamepad = new Vector2(50.0f, 50.0f);

	[ReadOnly]
	public IUITrackable CurrentTarget;
	public RectTransform canvas;
	/// <summary>
	/// Remembered so OnControllerChanged can rebuild the icon for the same player and input without
	/// the caller passing them again.
	/// </summary>
	private int LastPlayerID = 0;
	private int LastInput = 0;

	public Material GreyMaterial;
	/// <summary>
	/// Cached grey arrays for meshes with 1 to 4 submeshes, built on first access and reused
	/// afterwards. Once built, they keep whatever GreyMaterial held at that moment.
	/// </summary>
	private Material[] _GreyMat_1;
	private Material[] GreyMat_1
	{
		get
		{
			if (_GreyMat_1 == null)
				_GreyMat_1 = new Material[1] { GreyMaterial };
			return _GreyMat_1;
		}
	}
	private Material[] _GreyMat_2;
	private Material[] GreyMat_2
	{
		get
		{
			if (_GreyMat_2 == null)
				_GreyMat_2 = new Material[2] { GreyMaterial, GreyMaterial };
			return _GreyMat_2;
		}
	}
	private Material[] _GreyMat_3;
	private Material[] GreyMat_3
	{
		get
		{
			if (_GreyMat_3 == null)
				_GreyMat_3 = new Material[3] { GreyMaterial, GreyMaterial, GreyMaterial };
			return _GreyMat_3;
		}
	}
	private Material[] _GreyMat_4;
	private Material[] GreyMat_4
	{
		get
		{
			if (_GreyMat_4 == null)
				_GreyMat_4 = new Material[4] { GreyMaterial, GreyMaterial, GreyMaterial, GreyMaterial };
			return _GreyMat_4;
		}
	}

	/// <summary>
	/// Builds a new array for submesh counts outside the cached 1–4 range. For example, 6 gives six
	/// references to GreyMaterial, and 0 gives an empty array.
	/// </summary>
	private Material[] GetGreyArray(int count)
	{
		var toReturn = new Material[count];
		for (int i = 0; i < count; i++)
		{
			toReturn[i] = GreyMaterial;
		}
		return toReturn;
	}


	/// <summary>
	/// Layout chosen by the most recent Setup call and stored in LastBubbleType.
	/// </summary>
	enum BubbleType
	{
		ONLY_INPUT = 0,
		INPUT_AND_PRICE = 1,
		INPUT_AND_OBJECT = 2,
	}
	private BubbleType LastBubbleType;

	public float speed = 25.0f;

	private Vector3 originalPos;
	private Vector3 tpos;
	private Vector3 arrowDirection;


	//BUBBLE STUFF
	private Vector3 offset;

	//OFFSET RELATED VARIABLES
	bool isFlipped = false;


	/// <summary>
	/// Ignored while the bubble is hidden or when the change belongs to another player. Otherwise
	/// it reloads the sprite and size for the same input on the new device.
	/// </summary>
	public void OnControllerChanged(int PlayerID)
	{
		if (!enabled)
			return;
		if (PlayerID != LastPlayerID)
			return;
		SetIcon(LastInput, LastPlayerID);
	}

	/// <summary>
	/// DIALOGUE actions show input 5; every other action type shows input 3.
	/// </summary>
	public bool SetIcon(ActionTypeEnum actionType, int PlayerID)
	{
		return SetIcon(actionType == ActionTypeEnum.DIALOGUE ? 5 : 3, PlayerID);
	}
	/// <summary>
	/// Returns true when the player has no sprite for this input. Update then hides Img_Icon every
	/// frame while the sprite stays null.
	/// </summary>
	public bool SetIcon(int inputID, int PlayerID)
	{
		LastInput = inputID;
		Img_Icon.sprite = PlayerManager.S.GetPlayer(PlayerID).GetInputSprite(LastInput);
		RectTransform_Icon.sizeDelta = PlayerManager.S.GetPlayer(PlayerID).isKeyboard ? Size_IconForKeyboard : Size_IconForGamepad;
		return (Img_Icon.sprite == null);
	}
	/// <summary>
	/// Starts disabled so Update, which dereferences CurrentTarget, does not run until Track has
	/// set a target and enabled the component.
	/// </summary>
	public void Start()
	{
		PlayerManager.S.Event_OnControllerChanged += OnControllerChanged;
		enabled = false;
	}
	public void OnDestroy()
	{
		if (PlayerManager.S)
			PlayerManager.S.Event_OnControllerChanged -= OnControllerChanged;
	}
	/// <summary>
	/// For objects, the check is whether the inventory holds ObjectCount of NeededObject; otherwise
	/// it is whether the current hat matches HatNeeded. A missing item without ShowGreyedOutObject
	/// falls back to the plain layout.
	/// </summary>
	public void SetupForObject(ActionModule actionModule)
	{
		var ItemConditionCheck = actionModule.Need_OBJ ? InventoryManager.S.Object_CheckForTypePossession(actionModule.NeededObject, actionModule.ObjectCount) : InventoryManager.S.CheckCurrentHat(actionModule.HatNeeded);

		if (!ItemConditionCheck && !actionModule.ShowGreyedOutObject)
		{
			SetupForDefault(actionModule);
			return;
		}

		LastBubbleType = BubbleType.INPUT_AND_OBJECT;
		RectTransform_Icon.anchoredPosition = Pos_IconWithObject;

		// The arrow appears only in the object layout, and MoveToPosition rotates it only while it
		// is active.
		Arrow_Activate();
		hasPriceTag = false;
		// The price and object parts are hidden by zero scale, not by disabling, so their settings
		// survive between layouts.
		PriceObject.localScale = Vector3.zero;

		hasItem = true;
		ObjectWrapper.localScale = Vector3.one;

		if (actionModule.Need_OBJ)
		{
			if (ItemConditionCheck)
			{
				// The item is owned, so its real materials are shown and the icon is always
				// enabled.
				ObjectRenderer.sharedMaterials = actionModule.NeededObject.Materials;
				InterrogationMark.enabled = false;
				Img_Icon.enabled = true;
			}
			else
			{

				// Not owned: every submesh gets GreyMaterial, because the array length must equal
				// subMeshCount for each submesh to turn grey. The icon shows only when
				// AllowActivationWithoutObject is set.
				switch (actionModule.NeededObject.Mesh.subMeshCount)
				{
					case 1:
						ObjectRenderer.sharedMaterials = GreyMat_1;
						break;
					case 2:
						ObjectRenderer.sharedMaterials = GreyMat_2;
						break;
					case 3:
						ObjectRenderer.sharedMaterials = GreyMat_3;
						break;
					case 4:
						ObjectRenderer.sharedMaterials = GreyMat_4;
						break;
					default:
						ObjectRenderer.sharedMaterials = GetGreyArray(actionModule.NeededObject.Mesh.subMeshCount);
						break;
				}

				InterrogationMark.enabled = false;
				Img_Icon.enabled = actionModule.AllowActivationWithoutObject;
			}
			// Mesh and inventory placement apply whether or not the item is owned. The Vector2
			// cast drops the offset's z.
			ObjectFilter.sharedMesh = actionModule.NeededObject.Mesh;
			ObjectRect.anchoredPosition = (Vector2)actionModule.NeededObject.InventoryOffset;
			ObjectRect.localScale = actionModule.NeededObject.InventoryScale;
			ObjectRect.localEulerAngles = actionModule.NeededObject.InventoryRotation;
		}
		else
		{
			// Hat branch: same steps as the object branch, using HatNeeded.
			if (ItemConditionCheck)
			{
				ObjectRenderer.sharedMaterials = actionModule.HatNeeded.Materials;
				InterrogationMark.enabled = false;
				Img_Icon.enabled = true;
			}
			else
			{

				switch (actionModule.HatNeeded.Mesh.subMeshCount)
				{
					case 1:
						ObjectRenderer.sharedMaterials = GreyMat_1;
						break;
					case 2:
						ObjectRenderer.sharedMaterials = GreyMat_2;
						break;
					case 3:
						ObjectRenderer.sharedMaterials = GreyMat_3;
						break;
					case 4:
						ObjectRenderer.sharedMaterials = GreyMat_4;
						break;
					default:
						ObjectRenderer.sharedMaterials = GetGreyArray(actionModule.HatNeeded.Mesh.subMeshCount);
						break;
				}

				InterrogationMark.enabled = false;
				Img_Icon.enabled = actionModule.AllowActivationWithoutObject;
			}

			ObjectFilter.sharedMesh = actionModule.HatNeeded.Mesh;
			ObjectRect.anchoredPosition = (Vector2)actionModule.HatNeeded.InventoryOffset;
			ObjectRect.localScale = actionModule.HatNeeded.InventoryScale;
			ObjectRect.localEulerAngles = actionModule.HatNeeded.InventoryRotation;
		}
	}
	/// <summary>
	/// Plain layout: arrow, price and object preview hidden, icon centred at Pos_IconNormal.
	/// </summary>
	public void SetupForDefault(ActionModule actionModule)
	{
		LastBubbleType = BubbleType.ONLY_INPUT;
		RectTransform_Icon.anchoredPosition = Pos_IconNormal;


		Arrow_Deactivate();

		hasPriceTag = false;
		PriceObject.localScale = Vector3.zero;

		hasItem = false;
		ObjectWrapper.localScale = Vector3.zero;

		InterrogationMark.enabled = false;
		Img_Icon.enabled = true;
	}

	/// <summary>
	/// Price layout: price text comes from the buyable's GetPrice, with no object preview and no
	/// arrow.
	/// </summary>
	public void SetupForPrice(ActionModule actionModule)
	{
		LastBubbleType = BubbleType.INPUT_AND_PRICE;
		RectTransform_Icon.anchoredPosition = Pos_IconNormal;


		Arrow_Deactivate();

		hasPriceTag = true;
		PriceObject.localScale = Vector3.one;
		PriceTag.text = actionModule.buyableObject.GetPrice.ToString();

		hasItem = false;
		ObjectWrapper.localScale = Vector3.zero;

		InterrogationMark.enabled = false;
		Img_Icon.enabled = true;
	}
	/// <summary>
	/// CurrentTarget and LastPlayerID are set first, because SetIcon and the Track_ methods
	/// (through MoveToPosition) read them. BUY gets the price layout; the three object/hat types
	/// get the object layout; all others, including DIALOGUE, get the plain layout.
	/// </summary>
	public void Track(ActionModule actionModule, int PlayerID)
	{
		CurrentTarget = actionModule;
		LastPlayerID = PlayerID;
		SetIcon(CurrentTarget.GetActionType(), LastPlayerID);
		switch (actionModule.ActionType)
		{
			default:
				Track_Default(actionModule);
				break;
			case ActionTypeEnum.BUY:
				Track_Buyable(actionModule);
				break;
			case ActionTypeEnum.DEFAULT_WITHOBJECT:
			case ActionTypeEnum.DEFAULT_WITHHAT:
				TrackWithObject(actionModule);
				break;
			case ActionTypeEnum.DIALOGUE_WITHOBJECT:
				TrackWithObject(actionModule);
				break;
		}
	}
	/// <summary>
	/// Snaps only when hidden. If the bubble is already showing, only the layout changes and Update
	/// keeps gliding it.
	/// </summary>
	public void Track_Default(ActionModule actionMod)
	{
		SetupForDefault(actionMod);
		if (!enabled)
		{
			MoveToPosition(true);
			enabled = true;
		}
	}
	public void Track_Buyable(ActionModule actionMod)
	{
		SetupForPrice(actionMod);
		if (!enabled)
		{
			MoveToPosition(true);
			enabled = true;
		}
	}
	public void TrackWithObject(ActionModule actionMod)
	{
		SetupForObject(actionMod);
		if (!enabled)
		{
			MoveToPosition(true);
			enabled = true;
		}
	}
	public void Arrow_Activate()
	{
		if (arrowIsActive)
			return;
		arrowIsActive = true;
		arrowImg.enabled = true;
	}
	public void Arrow_Deactivate()
	{
		if (!arrowIsActive)
			return;
		arrowIsActive = false;
		arrowImg.enabled = false;
	}


	/// <summary>
	/// Reads hasItem, so a Setup method must run first. Example: with NormalOffset (50,50) and
	/// AccordingToNpc, a Piku body to the right of the point gives (-50,50), placing the bubble on
	/// the left. If withOrientation is false, the previous offset is kept.
	/// </summary>
	public void MoveToPosition(bool instant = false, bool withOrientation = true)
	{
		originalPos = CurrentTarget.GetTrackPoint();
		originalPos.z = 0.0f;
		if (withOrientation)
		{
			offset = hasItem ? WithObjectOffset : NormalOffset;
			switch (CurrentTarget.GetTrackPosition())
			{
				case TrackPosition.AccordingToNpc:
					if (PikuTarget.bodyTransform.position.x > originalPos.x)
						offset.x = -offset.x;
					break;
				case TrackPosition.ForceCenter:
					offset.x = 0.0f;
					break;
				case TrackPosition.ForceLeft:
					offset.x = -offset.x;
					break;
				case TrackPosition.ForceRight:
					break;
			}
		}
		Vector3 tpos_2;
		// In co-op with a split camera that is not currently split, the shared PikuCam is used;
		// otherwise the tracked Piku's own camera is used.
		if (LevelSpecific.S.SceneType == PlayMode.COOP && LevelSpecific.S.splitCam && LevelSpecific.S.splitCam.State != Pikuniku.SplitCamera.SplitCameraState.Split)
		{
			tpos = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(originalPos);
			tpos_2 = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(CurrentTarget.GetOriginPoint());
		}
		else
		{
			tpos = PikuTarget.PersonnalCamera.camComp.WorldToViewportPoint(originalPos);
			tpos_2 = PikuTarget.PersonnalCamera.camComp.WorldToViewportPoint(CurrentTarget.GetOriginPoint());
		}
		// Viewport to canvas units from the centre. Example: a 1920×1080 canvas and viewport
		// (0.75,0.5) give (480,0).
		tpos.x = ((tpos.x - 0.5f) * canvas.sizeDelta.x);
		tpos.y = ((tpos.y - 0.5f) * canvas.sizeDelta.y);
		tpos.z = 0.0f;
		tpos_2.x = ((tpos_2.x - 0.5f) * canvas.sizeDelta.x);
		tpos_2.y = ((tpos_2.y - 0.5f) * canvas.sizeDelta.y);
		tpos_2.z = 0.0f;

		if (arrowIsActive)
		{
			// The arrow points from the target's origin point toward the bubble. Atan2 gives the
			// angle from +x; for example, straight up is 90, which becomes 180 after the +90.
			arrowDirection = (tpos + offset - tpos_2).normalized;
			float rotationZ = Mathf.Atan2(arrowDirection.y, arrowDirection.x) * Mathf.Rad2Deg;
			arrowRect.localEulerAngles = Vector3.forward * (+rotationZ + 90.0f);
		}
		if (instant)
		{
			selfRect.anchoredPosition = tpos + offset;
		}
		else
		{
			// With speed 25 at 60 fps, the bubble closes about 42% of the remaining gap each
			// frame. Frames longer than 1/25 s clamp to a snap.
			selfRect.anchoredPosition = Vector2.Lerp(selfRect.anchoredPosition, tpos + offset ,Time.deltaTime * speed);
		}
	}


	/*
	 * RETURNS IF DONE
	 */
	public bool Shrink()
	{
		selfRect.localScale = Vector3.Lerp(selfRect.localScale, Vector3.zero, Time.deltaTime * speed);
		if (selfRect.localScale.x > 0.05f)
			return false;
        else
        {
			selfRect.localScale = Vector2.zero;
			return true;
        }
	}
	public void Grow()
	{
		selfRect.localScale = Vector3.Lerp(selfRect.localScale, Vector3.one, Time.deltaTime * speed);
	}

	/// <summary>
	/// Dialogue targets are compared with DialogueTarget, all others with ActionTarget. The cast to
	/// Object makes the comparison use Unity's reference equality.
	/// </summary>
	public void Update()
    {
		if(CurrentTarget.GetActionType() == ActionTypeEnum.DIALOGUE)
		{
			if (PikuTarget.actionDetector.DialogueTarget && (Object)CurrentTarget == PikuTarget.actionDetector.DialogueTarget)
			{
				Grow();
				MoveToPosition();
			}
			else
			{
				// The bubble keeps following with the old offset while it shrinks, then disables
				// itself once Shrink finishes.
				if(CurrentTarget != null)
					MoveToPosition(false, false);
				if(Shrink())
					enabled = false;
			}
		}
		else if (PikuTarget.actionDetector.ActionTarget && (Object)CurrentTarget == PikuTarget.actionDetector.ActionTarget)
		{
			Grow();
			MoveToPosition();
		}
		else
		{
			if(CurrentTarget != null)
				MoveToPosition(false, false);
			if (Shrink())
				enabled = false;
		}
		// Runs after the Setup methods' re-enabling, so a null sprite keeps the icon hidden.
		if (Img_Icon.sprite == null)
			Img_Icon.enabled = false;
	}
}
