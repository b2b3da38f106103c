/*
 * One rotatable tile of the pipe puzzle. It stores four paths keyed by the local side the flow
 * enters from, plus links to its neighbouring tiles by world direction. The manager calls
 * GetPathFrom with a world side, which is converted to the local frame through CurrentOrientation.
 * Pushing the tile's button first tells the manager that the path changed, then advances
 * CurrentOrientation and enables the component. FixedUpdate then eases the rigidbody rotation over
 * one second, re-arms the button and disables the component again.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;

public class PipePuzzle_Piece : MonoBehaviour
{
	#region Variables

	[ReadOnly]
	public PipePuzzle_Direction CurrentOrientation;
	[FoldoutGroup("DO NOT MODIFY")]
	public PipePath Path_FromUp;

	[Space, FoldoutGroup("DO NOT MODIFY")]
	public PipePath Path_FromDown;

	[Space, FoldoutGroup("DO NOT MODIFY")]
	public PipePath Path_FromLeft;

	[Space, FoldoutGroup("DO NOT MODIFY")]
	public PipePath Path_FromRight;

	[System.Serializable]
	public class PipePath
	{
		public bool isAllowed;
		[ShowIf("isAllowed", true)]
		public Transform[] points;

		[ShowIf("isAllowed", true), FormerlySerializedAs("EndPoint")]
		public PipePuzzle_Direction LocalEndPoint;

		public PipePuzzle_Direction GetDesiredWorldNeighbor(PipePuzzle_Direction CurrentOrientation)
		{
			return PipePuzzleHelper.GetLocalToWorldPoint(LocalEndPoint, CurrentOrientation);
		}
	}

	[Space]
	public PipePuzzle_Manager manager;

	[Space]
	public Rigidbody2D rb;
	public SingleUseButton Button;

	[Space]
	public PipePuzzle_Piece Neighbor_LEFT;
	public PipePuzzle_Piece Neighbor_RIGHT;
	public PipePuzzle_Piece Neighbor_UP;
	public PipePuzzle_Piece Neighbor_DOWN;

	[Space]
	public bool ShowDebug;

	public bool Clockwise = true;
	public bool isActive = true;
	private float AnimationDuration = 1.0f;
	public SFX_Object SFX_OnTurn;

	[HideInInspector]
	public bool isDoneAnimating;

	private float AnimationCurrentTime;
	private float PreviousAngle, DesiredAngle;
	#endregion

	#region Methods
	private void OnDrawGizmosSelected()
	{
		if (!ShowDebug) return;

		if (Neighbor_LEFT)
			GizmosX.DrawText("Neighbor: LEFT", Neighbor_LEFT.transform.position);
		if (Neighbor_RIGHT)
			GizmosX.DrawText("Neighbor: RIGHT", Neighbor_RIGHT.transform.position);
		if (Neighbor_UP)
			GizmosX.DrawText("Neighbor: UP", Neighbor_UP.transform.position);
		if (Neighbor_DOWN)
			GizmosX.DrawText("Neighbor: DOWN", Neighbor_DOWN.transform.position);
	}

	private void Start()
	{
		// Stays disabled until a rotation starts, so FixedUpdate runs only while animating.
		this.enabled = false;
		if (Button)
			Button.Event_ON += OnButtonPushed;
	}

	private void OnButtonPushed(bool instant = false)
	{
		if (!isActive) return;

		RotateWithAnimation();
	}


	[Button(ButtonSizes.Medium)]
	[LabelText("Rotate (Editor)")]
	[HideInPlayMode]
	public void RotateEditor ()
	{
		CurrentOrientation = PipePuzzleHelper.GetNextOrientation(CurrentOrientation, Clockwise);

		// The enum's integer value is used directly as the Z angle in degrees.
		rb.transform.localEulerAngles = Vector3.forward * ((int)CurrentOrientation);
	}

	/// <summary>
	/// A RIGHT-facing piece entered from world UP returns Path_FromLeft.
	/// </summary>
	public PipePath GetPathFrom (PipePuzzle_Direction NeighborPosition)
	{
		switch (PipePuzzleHelper.GetWorldToLocalPoint(NeighborPosition, CurrentOrientation))
		{
			default:
			case PipePuzzle_Direction.UP:
			 	return Path_FromUp;
			case PipePuzzle_Direction.RIGHT:
				return Path_FromRight;
			case PipePuzzle_Direction.LEFT:
				return Path_FromLeft;
			case PipePuzzle_Direction.DOWN:
				return Path_FromDown;
		}
	}

	public PipePuzzle_Piece GetNeighborFromLocalPoint (PipePuzzle_Direction LocalPoint)
	{
		switch(PipePuzzleHelper.GetLocalToWorldPoint(LocalPoint, CurrentOrientation))
		{
			default:
			case PipePuzzle_Direction.UP:
				return Neighbor_UP;
			case PipePuzzle_Direction.DOWN:
				return Neighbor_DOWN;
			case PipePuzzle_Direction.RIGHT:
				return Neighbor_RIGHT;
			case PipePuzzle_Direction.LEFT:
				return Neighbor_LEFT;
		}
	}

	/// <summary>
	/// Looks the neighbour up by world direction directly, unlike GetNeighborFromLocalPoint, which
	/// first turns a local side into a world one.
	/// </summary>
	public PipePuzzle_Piece GetPotentialNeighbor (PipePuzzle_Direction DesiredPosition)
	{
		switch (DesiredPosition)
		{
			default:
			case PipePuzzle_Direction.UP:
				return Neighbor_UP;
			case PipePuzzle_Direction.DOWN:
				return Neighbor_DOWN;
			case PipePuzzle_Direction.RIGHT:
				return Neighbor_RIGHT;
			case PipePuzzle_Direction.LEFT:
				return Neighbor_LEFT;
		}
	}

	public void RotateWithAnimation ()
	{
		// Called first, so the manager cancels any flow and resets its line before the orientation
		// changes.
		if (manager) manager.OnPieceMoved();

		GameManager.SoundSystem.PlayW_SFX(SFX_OnTurn, 1.0f);
		// The animation starts from the body's actual current angle.
		PreviousAngle = rb.rotation;
		CurrentOrientation = PipePuzzleHelper.GetNextOrientation(CurrentOrientation, Clockwise);
		// As in RotateEditor, the enum's integer value serves as the target angle in degrees.
		DesiredAngle = ((int)CurrentOrientation);
		isDoneAnimating = false;
		AnimationCurrentTime = 0;
		this.enabled = true;

		if (GameManager.CurrentPlayMode == PlayMode.SOLO)
			LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);
	}

	public void FixedUpdate ()
	{
		// t is checked before it advances, so the final step applies t = 1 exactly.
		float t = AnimationCurrentTime / AnimationDuration;
		if (t >= 1)
		{
			t = 1;
			isDoneAnimating = true;
			this.enabled = false;
			Button.Reset();
			if (GameManager.CurrentPlayMode == PlayMode.SOLO)
				LevelSpecific.S.Piku.PlayerInput();
		}
		else
			AnimationCurrentTime += Time.fixedDeltaTime;
		// LerpAngle takes the shorter way round, so crossing the 360-degree wrap doesn't spin the
		// piece the long way.
		rb.rotation = Mathf.LerpAngle(PreviousAngle, DesiredAngle, EasingFunction.EaseInOutCubic(0, 1, t));
	}
	#endregion
}
