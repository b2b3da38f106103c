/*
 * Drives a flower platform through a state machine run in Update; the component stays enabled only
 * while it has work to do. A hat action on `am` reaches Unfold through the hat pool. Unfold
 * disables `am` and enters UNFOLDING, where TopWrapper, MiddleWrapper, the line end and every part
 * ease from MinHeight toward MaxHeight. The edge collider turns on at full height, and then
 * PAUSING either stops for good or waits Duration_Pausing and enters FOLDING. FOLDING eases back
 * down, and RESTING re-enables `am` and disables the component. The rigidbody stays at MaxHeight
 * from Start; only the collider and the visuals change.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;


public class FlowerPlatform_WithWater : MonoBehaviour
{ 
	public enum FlowerPlatform_State
	{
		RESTING,
		UNFOLDING,
		PAUSING,
		FOLDING
	}


	#region Parameters
	[TitleAttribute("Parameters")]
	[Range(1.0f, 9.9f)]
	[OnValueChangedAttribute("EditorUpdated")]
	public float MinHeight;
	[Range(1.1f, 10f)]
	[OnValueChangedAttribute("EditorUpdated")]
	public float MaxHeight;
	[Range(0f,1f)]
	[OnValueChangedAttribute("EditorUpdated")]
	public float MiddlePosition = 0.5f;
	[Space]
	public float Duration_Unfolding = 0.5f;
	/// <summary>
	/// When false, the platform stays unfolded, RESTING is never reached and `am` is never
	/// re-enabled.
	/// </summary>
	public bool ShouldFoldBack = true;
	[ShowIfAttribute("ShouldFoldBack", true)] public float Duration_Folding = 0.5f;
	[ShowIfAttribute("ShouldFoldBack", true)] public float Duration_Pausing = 5f;

	[Serializable]
	public class FlowerPart
	{
		public Transform transform;
		public float Angle_Normal;
		public float Angle_Action;

		/// <summary>
		/// Cached vector whose x and y stay 0; only z is written on each update.
		/// </summary>
		private Vector3 LerpAngle = Vector3.zero;
		
		public void Update(float lerp)
		{
			// LerpUnclamped lets eased values outside 0..1 carry the part past either angle
			// instead of stopping at it.
			LerpAngle.z = Mathf.LerpUnclamped(Angle_Normal, Angle_Action, lerp);
			transform.localEulerAngles = LerpAngle;
		}
	}
	#endregion

	#region References
	[TitleAttribute("References")]
	public FlowerPart[] Parts;

	public Rigidbody2D rb;
	public EdgeCollider2D collido;

	public Transform TopWrapper;
	public Transform selfTransform;
	public Transform MiddleWrapper;

	public LineRenderer lineRendo;

	public FlowerPlatform_State CurrentState;

	public ActionModule am;
	#endregion

	#region My Variables
	/// <summary>
	/// Shared timer for the timed states; each transition into a timed state resets it to 0.
	/// </summary>
	private float CurrentTime;

	/// <summary>
	/// Copies taken in Start so that only y changes each frame and the x and z set in the scene are
	/// kept.
	/// </summary>
	private Vector3 TopWrapperPos;
	private Vector3 MiddleWrapperPos;
	public SFX_Object SFX_Grow, SFX_Shrink;
	public ParticleSystem particles_leaves;
	#endregion
	#region Unity's methods
	public void Start()
	{
		TopWrapperPos = TopWrapper.localPosition;
		MiddleWrapperPos = MiddleWrapper.localPosition;
		rb.position = selfTransform.position + Vector3.up * MaxHeight;

		am.OnHatAction += OnHatAction;
	}

	public void SetupLine()
	{
		lineRendo.positionCount = 2;
		lineRendo.SetPosition(0, Vector3.zero);
		lineRendo.SetPosition(1, Vector3.up * TopWrapper.localPosition.y);
	}

	public void Update()
	{
		switch (CurrentState)
		{
			// Lets the next hat action through and stops updating until Unfold enables the
			// component again.
			case FlowerPlatform_State.RESTING:
				am.Enable();
				enabled = false;
				break;
			case FlowerPlatform_State.UNFOLDING:
				float lerp = CurrentTime / Duration_Unfolding;
				// On the frame the ratio reaches 1, time is not advanced and the full-height pose
				// below is applied with lerp 1. At 60 fps a 0.5-second unfold takes about 30
				// frames.
				if (lerp >= 1)
				{
					lerp = 1;
					// The collider turns on only once the top reaches full height.
					collido.enabled = true;
					CurrentTime = 0;
					CurrentState = FlowerPlatform_State.PAUSING;
				}
				else
					CurrentTime += Time.deltaTime;

				var LerpedLerp = EasingFunction.EaseOutQuad(0, 1, lerp);

				TopWrapperPos.y = Mathf.LerpUnclamped(MinHeight, MaxHeight, LerpedLerp);
				TopWrapper.localPosition = TopWrapperPos;

				// The middle is recomputed from the new top on each frame, so it stays at
				// MiddlePosition of the height.
				MiddleWrapperPos.y = Mathf.Lerp(0, TopWrapperPos.y, MiddlePosition);
				MiddleWrapper.localPosition = MiddleWrapperPos;

				// Uses the same formula as TopWrapper, so the line end meets the top.
				lineRendo.SetPosition(1, Vector2.up * (Mathf.LerpUnclamped(MinHeight, MaxHeight, LerpedLerp)));
				
				for (int i = 0; i < Parts.Length; i++)
				{
					Parts[i].Update(LerpedLerp);
				}
				break;

			case FlowerPlatform_State.PAUSING:
				// Disables the component without changing state, which leaves the platform up and
				// `am` disabled.
				if (!ShouldFoldBack)
				{
					enabled = false;
					return;
				}

				if (CurrentTime >= Duration_Pausing)
				{
					CurrentTime = 0;
					CurrentState = FlowerPlatform_State.FOLDING;
					GameManager.SoundSystem.PlayW_SFX(SFX_Shrink, rb.transform.position, 1f);
					// The collider turns off as folding begins, so the platform stops being solid
					// before it moves.
					collido.enabled = false;
				}
				else
					CurrentTime += Time.deltaTime;
				break;

			case FlowerPlatform_State.FOLDING:
				// `lerp` was declared in the UNFOLDING section; a switch block is a single scope,
				// so it is reused here.
				lerp = CurrentTime / Duration_Folding;
				if (lerp >= 1)
				{
					lerp = 1;
					CurrentState = FlowerPlatform_State.RESTING;
				}
				else
					CurrentTime += Time.deltaTime;

				// Subtracting from 1 runs the eased value backward, so folding moves the top from
				// MaxHeight back toward MinHeight.
				LerpedLerp = 1 - EasingFunction.EaseInBack(0, 1, lerp);

				TopWrapperPos.y = Mathf.LerpUnclamped(MinHeight, MaxHeight, LerpedLerp);
				TopWrapper.localPosition = TopWrapperPos;

				MiddleWrapperPos.y = Mathf.Lerp(0, TopWrapperPos.y, MiddlePosition);
				MiddleWrapper.localPosition = MiddleWrapperPos;

				lineRendo.SetPosition(1, Vector2.up * (Mathf.LerpUnclamped(MinHeight, MaxHeight, LerpedLerp)));
				
				for (int i = 0; i < Parts.Length; i++)
				{
					Parts[i].Update(LerpedLerp);
				}
				break;
		}
	}

	#endregion


	#region Methods
	/// <summary>
	/// Matches the callback signature handed to the hat pool; npc and param are not used, which
	/// makes DebugUnfold's null safe. Disabling `am` blocks further hat actions until RESTING.
	/// </summary>
	public void Unfold(NPC npc, int param)
	{
		am.Disable();
		CurrentState = FlowerPlatform_State.UNFOLDING;
		CurrentTime = 0;
		enabled = true;
		GameManager.SoundSystem.PlayW_SFX(SFX_Grow, rb.transform.position, 1f);
		// The particle system is optional and plays only when assigned.
		if (particles_leaves)
		{
			particles_leaves.Play();
		}
	}

	[ButtonAttribute(ButtonSizes.Medium)]
	public void DebugUnfold()
	{
		Unfold(null, 0);
	}
	#endregion

	#region Editor!

	/// <summary>
	/// Called by Odin when one of the three ranged fields changes. It previews the rest pose: top
	/// at MinHeight, rigidbody at MaxHeight and collider off.
	/// </summary>
	void EditorUpdated()
	{
		rb.transform.position = selfTransform.position + (Vector3.up * MaxHeight);
		collido.enabled = false;

		TopWrapper.localPosition = new Vector3(TopWrapper.localPosition.x, MinHeight, TopWrapper.localPosition.z);
		MiddleWrapper.localPosition = new Vector3(MiddleWrapper.localPosition.x, Mathf.Lerp(0, MinHeight, MiddlePosition),
												  MiddleWrapper.localPosition.z);

		SetupLine();

	}

	/// <summary>
	/// Draws a two-unit purple line at MaxHeight to mark where the rigidbody sits.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Colors.Purple;
		Gizmos.DrawLine(transform.position + Vector3.left + Vector3.up * MaxHeight,
						transform.position + Vector3.right + Vector3.up * MaxHeight);
	}
	#endregion

	#region Action System
	void OnHatAction(NPC npc, int param)
	{
		// Passes TopWrapper and Unfold to the hat pool as the callback for this action.
		InventoryManager.S.hatPool.LaunchHatAction(npc, TopWrapper, Unfold);
	}
	#endregion
}
