/*
 * Moves a single-player camera rig toward a goal built in stages. Targets give a position and
 * size, position influence points are averaged in, and the active CamBounds is blended in by its
 * Influence. Death-screenshake jitter and the world clamp come last, and the rig and size then
 * ease toward that goal. CameraUpdate runs from LateUpdate or FixedUpdate according to
 * useLateUpdate, and in manual mode it only publishes the shader position and refreshes camRect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pikuniku;


public class PikuCamera_SinglePlayer : PikuCamera
{
	public static PikuCamera_SinglePlayer S;
	public Transform TargetToFollow;
	public List<Transform> AdditionalTargets = new List<Transform>(5);

	Vector3 defaultOffset = new Vector3(0, 2.5f, 0);
	public float SmoothTime = 0.4f;
	float defaultSmoothTime = 0.4f;
	public bool MoveToTargetOnStart = true;
	float CamBounds_TotalInfluence = 0f;

	float sizeVelocity;

	Bounds boundsForMultiTargets;

	Vector3 positionVelocity = Vector3.zero;

	/// <summary>
	/// True, so LateUpdate() runs
	/// False, so FixedUpdate() runs
	/// </summary>
	public bool useLateUpdate = false;

	bool isDeathScreenshake = false;
	float deathScreenShake_CurrentTime = 0.0f;
	float deathScreenShake_FullDuration = 0.0f;
	float deathScreenShake_maxOffset = 0.5f;


	protected override void Awake()
	{
		// base.Awake must run first, because it creates camRig and caches camComp, which the
		// following lines read.
		base.Awake();
		S = this;
		if (TargetToFollow != null && shouldFollow) {
			lastPosition = TargetToFollow.position + offset;
		} else {
			lastPosition = camRig.position;
		}
		lastPosition.z = camRig.position.z;
		if (TargetToFollow != null) {
			Vector3 target = TargetToFollow.position;
			// The target is clamped here and, when offset applies, clamped again inside
			// InstantMove after the offset is added.
			if (useWorldBounds) ClampToWorldBounds(ref target);
			if (MoveToTargetOnStart)
				InstantMove(target);
		}
		UpdateRect();
	}

	void LateUpdate()
	{
		if (useLateUpdate)
			CameraUpdate(Time.deltaTime);
	}

	void FixedUpdate()
	{
		if (!useLateUpdate)
			CameraUpdate(Time.fixedDeltaTime);
	}

	void CameraUpdate(float timeStep)
	{
		if (!isManual) {

			// The Vector2 result widens to a Vector3 with z of 0. z is restored from the rig
			// before the position is applied.
			Vector3 TTP = GetPositionForTargets();

			// GetSize reads boundsForMultiTargets as GetPositionForTargets just left it, so this
			// call must come second.
			float size = GetSize();

			//do influence control after target positioning and size changes
			//do single target influence
			if (PosInfluencePointsCount > 0)
			{
				GetSizeWithPosInfluence(ref size, ref TTP);
				GetPositionWithPosInfluence(ref TTP);
			}

			//do camera bounds if exist and if they are enabled
			if (camBounds && camBounds.enabled && camBounds.Influence > 0f) {

				// Bounds are applied after the influence points, so an enabled CamBounds with
				// Influence 1 replaces their position and size outright.
				UpdatePositionForBounds(camBounds, ref TTP);
				UpdateSizeForBounds(camBounds, ref size);

				CamBounds_TotalInfluence = 1f;

			} else if (CamBounds_TotalInfluence > 0f) {

				CamBounds_TotalInfluence = 0f;
			} 

			// Jitter is added before the world clamp, so it can never push the view past the world
			// bounds.
			UpdatePositionForDeathScreenshake(ref TTP);
			ClampToWorldBounds(ref TTP);

			// Each step covers timeStep × 3.5 of the remaining gap, which is 0.07 with a 0.02
			// step. Size eases from lastSize, so InstantResize and ResetToStartSize take effect.
			TTP = Vector3.Lerp(camRig.position, TTP, timeStep * 3.5f);
			size = Mathf.Lerp(lastSize, size, timeStep * 3.5f);
			TTP.z = camRig.position.z;
			camRig.SetPositionAndRotation(TTP, camRig.rotation);
			camComp.orthographicSize = size;
			lastPosition = TTP;
			lastSize = size;
		}

		// Runs even in manual mode, so shaders and camRect follow whatever moves the rig. It reads
		// the child camera transform, so shake offsets are included.
		Shader.SetGlobalVector(_CameraPositionID, trueCamTransform.position);
		UpdateRect();
	}

	protected override Vector3 GetStartPosition()
	{
		UpdateRect();
		Vector3 pos;
		if (TargetToFollow != null && shouldFollow) {
			pos = TargetToFollow.position + offset;
		} else {
			pos = camRig.position;
		}
		pos.z = camRig.position.z;
		if (useWorldBounds)
			ClampToWorldBounds(ref pos);
		return pos;
	}

	public void AddTarget(Transform newTarget)
	{
		// Null is ignored, but duplicates are not checked, so the same transform can be added
		// twice.
		if (newTarget == null) return;
		AdditionalTargets.Add(newTarget);
	}

	public void RemoveTarget(Transform targetToRemove)
	{
		for (int i = 0; i < AdditionalTargets.Count; i++) {
			if (AdditionalTargets[i] == targetToRemove) {
				AdditionalTargets.RemoveAt(i);
				break;
			}
		}
	}

	public void ClearAdditionalTargets()
	{
		AdditionalTargets.Clear();
	}

	public void ResetToDefaultPiku()
	{
		TargetToFollow = LevelSpecific.S.Piku.transform;
		offset = defaultOffset;
		SmoothTime = defaultSmoothTime;
	}

	public override void InstantMove(Vector2 position, bool withOffset = true)
	{
		// Offset and the world clamp apply only when following with withOffset. positionVelocity
		// is zeroed either way.
		Vector3 newPos = position;
		newPos.z = camRig.position.z;

		if (shouldFollow && withOffset) {
			newPos.x += offset.x;
			newPos.y += offset.y;
			if (useWorldBounds)
				ClampToWorldBounds(ref newPos);
			lastPosition = camRig.position = newPos;
			positionVelocity = Vector3.zero;
		} else {
			lastPosition = camRig.position = newPos;
			positionVelocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Compute the Vector2 position to focus on, from the target and any additional targets
	/// Influences X and Y based on shouldFollow
	/// </summary>
	Vector2 GetPositionForTargets()
	{
		// When not following, the goal is simply the rig's current position.
		if (!shouldFollow) return camRig.position;

		Vector2 TTP = Vector2.zero;
		if (AdditionalTargets.Count > 0) {
			// The box starts as a point at TargetToFollow, which therefore must be set, and it
			// skips destroyed entries. A main target at (0,0), an extra at (10,4) and offset
			// (0,2.5) give (5,4.5).
			boundsForMultiTargets.center = TargetToFollow.position;
			boundsForMultiTargets.size = Vector3.zero;
			for (int i = 0; i < AdditionalTargets.Count; i++) {
				if (!AdditionalTargets[i]) continue;
				boundsForMultiTargets.Encapsulate(AdditionalTargets[i].position);
			}
			boundsForMultiTargets.center += offset;
			TTP = boundsForMultiTargets.center;
		} else {
			if (TargetToFollow != null) {
				UpdatePositionOnX(ref TTP.x);
				UpdatePositionOnY(ref TTP.y);
			}
		}
		return TTP;
	}

	void GetSizeWithPosInfluence(ref float defaultSize, ref Vector3 targetPosition)
	{
		// A single point replaces the size outright. With several, the default size counts as one
		// more sample, so 9 with points giving 12 and 15 averages to 12. If no point affects size,
		// it is left unchanged.
		if (PosInfluencePointsCount == 1) {
			if (PosInfluencePoints[0].InfluenceSizeToo)
				defaultSize = PosInfluencePoints[0].GetSize(defaultSize, targetPosition);
			return;
		}

		float size = defaultSize;
		int sizeCount = 1;
		for (int i = 0; i < PosInfluencePointsCount; i++) {
			if (!PosInfluencePoints[i].InfluenceSizeToo)
				continue;
			sizeCount++;
			size += PosInfluencePoints[i].GetSize(defaultSize, targetPosition);
		}
		if (sizeCount == 1) return;
		size /= sizeCount;
		defaultSize = size;
	}

	void GetPositionWithPosInfluence(ref Vector3 targetPosition)
	{
		// Every point receives the same incoming position and the results are averaged, so (0,0)
		// and (4,2) give (2,1). Index 0 is read unconditionally, so the count must be above zero.
		if (PosInfluencePointsCount == 1) {
			targetPosition = PosInfluencePoints[0].GetPosition(targetPosition);
			return;
		}

		Vector2 posTotal = PosInfluencePoints[0].GetPosition(targetPosition);
		for (int i = 1; i < PosInfluencePointsCount; i++) {
			posTotal += PosInfluencePoints[i].GetPosition(targetPosition);
		}
		targetPosition = posTotal / PosInfluencePointsCount;
	}

	void UpdatePositionOnX(ref float posX)
	{
		if (TargetToFollow) {
			posX = offset.x + TargetToFollow.position.x;
		} else {
			posX = camRig.position.x;
		}
	}

	void UpdatePositionOnY(ref float posY)
	{
		if (TargetToFollow) {
			posY = offset.y + TargetToFollow.position.y;
		} else {
			posY = camRig.position.y;
		}
	}

	void UpdatePositionForBounds(CamBounds bounds, ref Vector3 TTP)
	{
		// Starts from the bounds object's position. HORIZONTAL follows the target on X, and also
		// on Y unless top and bottom are both clamped. VERTICAL mirrors this, and other Axis
		// values keep the bounds position.
		Vector3 boundsPosition = camBounds.transform.position;

		bool isXAxis = false;
		bool updateYAxis = false;

		switch (bounds.Axis)
		{
			case CamBounds.CamBoundsType.HORIZONTAL:
			isXAxis = true;
			if (!bounds.ClampTop || !bounds.ClampBottom) updateYAxis = true;
			break;
			case CamBounds.CamBoundsType.VERTICAL:
			updateYAxis = true;
			if (!bounds.ClampLeft || !bounds.ClampRight) isXAxis = true;
			break;
		}

		if (AdditionalTargets.Count > 0)
		{
			boundsForMultiTargets.center = TargetToFollow.position;
			boundsForMultiTargets.size = Vector3.zero;
			for (int i = 0; i < AdditionalTargets.Count; i++)
			{
				if (!AdditionalTargets[i]) continue;
				boundsForMultiTargets.Encapsulate(AdditionalTargets[i].position);
			}
			boundsForMultiTargets.center += offset;
			if (isXAxis) boundsPosition.x = boundsForMultiTargets.center.x;
			if (updateYAxis) boundsPosition.y = boundsForMultiTargets.center.y;
		} else
		{
			if (isXAxis) UpdatePositionOnX(ref boundsPosition.x);
			if (updateYAxis) UpdatePositionOnY(ref boundsPosition.y);
		}

		//do the actual x and y clamping
		if (camBounds.Axis != CamBounds.CamBoundsType.NONE)
		{
			// camRect was last refreshed at the end of the previous update, so these halves
			// reflect the previous step's size.
			float halfCamWidth = camRect.size.x / 2;
			float halfCamHeight = camRect.size.y / 2;

			// Each enabled edge keeps that edge of the view inside the bounds. With bounds centred
			// at x 0 and 40 wide, a 32-wide view and goal x -10, the left edge -26 passes -20, so
			// x becomes -4.
			if (bounds.ClampLeft)
			{
				if (boundsPosition.x - halfCamWidth < bounds.position.x - (bounds.size.x / 2))
				{
					boundsPosition.x = (bounds.position.x - (bounds.size.x / 2)) + halfCamWidth;
				}
			}
			if (bounds.ClampRight)
			{
				if (boundsPosition.x + halfCamWidth > bounds.position.x + (bounds.size.x / 2))
				{
					boundsPosition.x = (bounds.position.x + (bounds.size.x / 2)) - halfCamWidth;
				}
			}
			if (bounds.ClampTop)
			{
				if (boundsPosition.y + halfCamHeight > bounds.position.y + (bounds.size.y / 2))
				{
					boundsPosition.y = (bounds.position.y + (bounds.size.y / 2)) - halfCamHeight;
				}
			}
			if (bounds.ClampBottom)
			{
				if (boundsPosition.y - halfCamHeight < bounds.position.y - (bounds.size.y / 2))
				{
					boundsPosition.y = (bounds.position.y - (bounds.size.y / 2)) + halfCamHeight;
				}
			}
		}

		boundsPosition.z = TTP.z;
		boundsPosition.x += bounds.targetOffset.x;
		boundsPosition.y += bounds.targetOffset.y;

		// Below full Influence, the result blends from the incoming goal toward the bounds
		// position, and 0.5 lands halfway.
		if (camBounds.Influence < 1f)
			boundsPosition = Vector3.Lerp(TTP, boundsPosition, bounds.Influence);
		TTP = boundsPosition;

	}

	Vector2 GetPositionInBounds(CamBounds bounds, Vector2 targetPos)
	{
		// Mirrors UpdatePositionForBounds on a 2D point, but it returns the result, adds no
		// targetOffset and blends against targetPos.
		Vector2 modifier = bounds.position;
		bool isXAxis = false;
		bool updateYAxis = false;

		switch (bounds.Axis)
		{
			case CamBounds.CamBoundsType.HORIZONTAL:
			isXAxis = true;
			if (!bounds.ClampTop || !bounds.ClampBottom) updateYAxis = true;
			break;
			case CamBounds.CamBoundsType.VERTICAL:
			updateYAxis = true;
			if (!bounds.ClampLeft || !bounds.ClampRight) isXAxis = true;
			break;
		}

		if (AdditionalTargets.Count > 0)
		{
			boundsForMultiTargets.center = TargetToFollow.position;
			boundsForMultiTargets.size = Vector3.zero;
			for (int i = 0; i < AdditionalTargets.Count; i++)
			{
				if (!AdditionalTargets[i]) continue;
				boundsForMultiTargets.Encapsulate(AdditionalTargets[i].position);
			}
			boundsForMultiTargets.center += offset;
			if (isXAxis) modifier.x = boundsForMultiTargets.center.x;
			if (updateYAxis) modifier.y = boundsForMultiTargets.center.y;
		} else
		{
			if (isXAxis) UpdatePositionOnX(ref modifier.x);
			if (updateYAxis) UpdatePositionOnY(ref modifier.y);
		}

		//do the actual x and y clamping
		if (camBounds.Axis != CamBounds.CamBoundsType.NONE)
		{
			float halfCamWidth = camRect.size.x / 2;
			float halfCamHeight = camRect.size.y / 2;

			if (bounds.ClampLeft)
			{
				if (modifier.x - halfCamWidth < bounds.position.x - (bounds.size.x / 2))
				{
					modifier.x = (bounds.position.x - (bounds.size.x / 2)) + halfCamWidth;
				}
			}
			if (bounds.ClampRight)
			{
				if (modifier.x + halfCamWidth > bounds.position.x + (bounds.size.x / 2))
				{
					modifier.x = (bounds.position.x + (bounds.size.x / 2)) - halfCamWidth;
				}
			}
			if (bounds.ClampTop)
			{
				if (modifier.y + halfCamHeight > bounds.position.y + (bounds.size.y / 2))
				{
					modifier.y = (bounds.position.y + (bounds.size.y / 2)) - halfCamHeight;
				}
			}
			if (bounds.ClampBottom)
			{
				if (modifier.y - halfCamHeight < bounds.position.y - (bounds.size.y / 2))
				{
					modifier.y = (bounds.position.y - (bounds.size.y / 2)) + halfCamHeight;
				}
			}
		}
		if (camBounds.Influence < 1f)
			modifier = Vector3.Lerp(targetPos, modifier, bounds.Influence);

		return modifier;
	}

	float GetSize()
	{
		// Reuses the box built by GetPositionForTargets and grows its total size by 7.5 per axis.
		// The result never falls below sizeOnStart.
		if (AdditionalTargets.Count > 0)
		{
			Bounds sizeBounds = boundsForMultiTargets;
			sizeBounds.Expand(7.5f);
			return Mathf.Clamp(CameraHelper.CalculateOrthographicSize(sizeBounds), sizeOnStart, Mathf.Infinity);
		} else
		{
			return sizeOnStart;
		}
	}

	void UpdateSizeForBounds(CamBounds bounds, ref float refSize)
	{
		float size = CameraHelper.CalculateOrthographicSize(camBounds);
		if (bounds.Influence < 1f)
			size = Mathf.Lerp(refSize, size, bounds.Influence);

		refSize = size;
	}

	public override void DeathScreenshake(float duration, float offset)
	{
		// Each call restarts the timer, replacing any shake in progress.
		isDeathScreenshake = true;
		deathScreenShake_FullDuration = duration;
		deathScreenShake_CurrentTime = 0.0f;
		deathScreenShake_maxOffset = offset;
	}

	/// <summary>
	/// This runs after the bounds are applied, so it adds to the targets position with some easing.
	/// TTP = Target's Transformed Position
	/// </summary>
	void UpdatePositionForDeathScreenshake(ref Vector3 TTP)
	{
		if (!isDeathScreenshake) return;

		// A zero duration ends the shake at this check, before the division below.
		if (deathScreenShake_CurrentTime >= deathScreenShake_FullDuration) {
			isDeathScreenshake = false;
			return;
		}

		float delta = deathScreenShake_CurrentTime / deathScreenShake_FullDuration;

		// Unscaled time keeps the shake running and ending on schedule even when the time scale is
		// 0, and it advances even when screenshake is disabled.
		deathScreenShake_CurrentTime += Time.unscaledDeltaTime;

		if (!Pikuniku.Persistence.Settings.S.allowScreenshake) return;

		float easing = 1f - EasingFunction.EaseOutCubic(0f, 1f, delta);
		// Each axis gets an independent random offset within ±deathScreenShake_maxOffset, scaled
		// down as the ease-out curve rises with progress.
		TTP.x += Random.Range(-deathScreenShake_maxOffset, deathScreenShake_maxOffset) * easing;
		TTP.y += Random.Range(-deathScreenShake_maxOffset, deathScreenShake_maxOffset) * easing;

	}



}
