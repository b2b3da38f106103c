using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Pikuniku;
#if UNITY_EDITOR
using UnityEditor;
#endif

using Sirenix.OdinInspector;

[RequireComponent(typeof(Camera))]
public class PikuCamera : MonoBehaviour
{
	protected float sizeOnStart = 9;
	public bool useWorldBounds = true;
	public bool shouldFollow = true;
	public Vector3 offset = new Vector3(0,2.5f,0);

	[HideInInspector]
	public Transform camRig;
	/// <summary>
	/// This is the Transform holding the Camera component
	/// </summary>
	[HideInInspector]
	public Transform trueCamTransform;

	[HideInInspector]
	public Camera camComp;

	bool _isManual = false;

	public bool isManual
	{
		get {
			return _isManual;
		}
		set
		{
			if (value == _isManual) return;
			_isManual = value;
			if (_isManual)
			{
				EnableManualMode();
			} else
			{
				DisableManualMode();
			}
		}
	}

	protected List<CamBounds> camBoundsList = new List<CamBounds>(8);
	protected List<PikuCam_PositionInfluence> PosInfluencePoints = new List<PikuCam_PositionInfluence>(8);

	public Vector3 lastPosition;
	protected float lastSize = 0;

	protected int _CameraPositionID;

	int camBoundsLength = 0;

	[SerializeField, ReadOnly]
	protected CamBounds camBounds = null;
	protected int PosInfluencePointsCount = 0;

	void EnableManualMode()
	{
		isManual = true;
	}

	void DisableManualMode()
	{
		isManual = false;
		lastPosition = camRig.position;
		lastSize = camComp.orthographicSize;
	}

	virtual protected void Awake()
	{
		_CameraPositionID = Shader.PropertyToID("_CameraPosition");
		trueCamTransform = transform;
		camComp = GetComponent<Camera>();
		sizeOnStart = camComp.orthographicSize;
		MakeContainer();
		lastPosition = camRig.position;
		lastPosition.z = camRig.position.z;
		camRig.position = GetStartPosition();
		camRig.SetParent(null);
		trueCamTransform.GetOrAddComponent<GUILayer>();
		lastPosition = camRig.position;
		lastSize = sizeOnStart;
	}

	Rect _camRect = new Rect();
	public Rect camRect
	{
		get {
			return _camRect;
		}
	}

	public float minCircleRadius
	{
		get {
			return (camRect.width < camRect.height) ? camRect.width * 0.5f : camRect.height * 0.5f;
		}
	}

	public float maxCircleRadius
	{
		get {
			return (camRect.width < camRect.height) ? camRect.height * 0.5f : camRect.width * 0.5f;
		}
	}

	virtual protected Vector3 GetStartPosition()
	{
		return camRig.position;
	}

	public void UpdateRect()
	{
		_camRect.height = camComp.orthographicSize * 2;
		_camRect.width = _camRect.height * camComp.aspect;
		_camRect.center = trueCamTransform.position;
	}

	public bool Contains(Bounds bounds)
	{
		return camRect.Contains(bounds.min) || camRect.Contains(bounds.max);
	}

	public bool Contains(Vector2 point)
	{
		return camRect.Contains(point);
	}

	public bool IsVisible(Bounds bounds)
	{
		if (camRect.Contains(bounds.center)) return true;
		if (camRect.Contains(bounds.min)) return true;
		if (camRect.Contains(bounds.max)) return true;
		if (camRect.Contains(bounds.min + Vector3.up * bounds.size.y)) return true;
		if (camRect.Contains(bounds.max - Vector3.up * bounds.size.y)) return true;
		return false;
	}

	protected void ClampToWorldBounds(ref Vector3 vecRef)
	{
		if (!useWorldBounds) return;

		vecRef.x = Mathf.Clamp(vecRef.x, LevelSpecific.S.worldBounds.bounds.xMin + (camRect.width / 2f),
							 LevelSpecific.S.worldBounds.bounds.xMax - (camRect.width / 2f));
		vecRef.y = Mathf.Clamp(vecRef.y, LevelSpecific.S.worldBounds.bounds.yMin + (camRect.height / 2f),
							 LevelSpecific.S.worldBounds.bounds.yMax - (camRect.height / 2f));
	}

	public void SetDefaultSize(float size)
	{
		sizeOnStart = size;
	}

	void MakeContainer()
	{
		GameObject parent = new GameObject("Camera");
		parent.transform.parent = transform;
		parent.transform.position = transform.position;
		parent.transform.parent = transform.parent;
		camRig = parent.transform;
		camRig.position = trueCamTransform.position;
		trueCamTransform.parent = camRig;
		trueCamTransform.localPosition = Vector3.zero;
	}

	#region CamBounds

	public void RegisterCamBounds(CamBounds camBounds)
	{
		for (int i = 0; i < camBoundsLength; i++)
		{
			if (camBoundsList[i] == camBounds) return;
		}
		camBoundsList.Add(camBounds);
		SetCurrentCamBounds();
	}

	public void UnregisterCamBounds(CamBounds camBounds)
	{
		for (int i = 0; i < camBoundsLength; i++)
		{
			if (camBoundsList[i] != camBounds) continue;
			camBoundsList.RemoveAt(i);
			break;
		}
		SetCurrentCamBounds();
	}

	void SetCurrentCamBounds()
	{
		camBoundsLength = camBoundsList.Count;
		if (camBoundsLength == 0)
		{
			camBounds = null;
		} else
		{
			camBounds = camBoundsList[camBoundsLength - 1];
		}
	}

	public CamBounds GetCurrentCamBounds()
	{
		return camBounds;
	}

	public void ClearCamBounds()
	{
		camBoundsList.Clear();
		camBounds = null;
		camBoundsLength = 0;
	}

	#endregion

	#region Position Influence

	public void RegisterPositionInfluencePoint(PikuCam_PositionInfluence point)
	{
		for (int i = 0; i < PosInfluencePointsCount; i++)
		{
			if (PosInfluencePoints[i] != point) continue;
			return;
		}
		PosInfluencePoints.Add(point);
		PosInfluencePointsCount = PosInfluencePoints.Count;
	}

	public void UnregisterPositionInfluencePoint(PikuCam_PositionInfluence point)
	{
		for (int i = 0; i < PosInfluencePointsCount; i++)
		{
			if (PosInfluencePoints[i] != point) continue;
			PosInfluencePoints.RemoveAt(i);
			PosInfluencePointsCount = PosInfluencePoints.Count;
			break;
		}
	}

	#endregion

	#region Instant Movement

	public void InstantResize(float size)
	{
		lastSize = camComp.orthographicSize = size;
	}

	public virtual void InstantMove(Vector2 position, bool withOffset = true)
	{
		if (shouldFollow && withOffset) {
			lastPosition = camRig.position = new Vector3(position.x + offset.x, position.y + offset.y, camRig.position.z);
		} else {
			lastPosition = camRig.position = new Vector3(position.x, position.y, camRig.position.z);
		}
	}

	public virtual void InstantBounds(CamBounds boundo)
	{
		RegisterCamBounds(boundo);
		InstantMove(boundo.position, false);
		InstantResize(CameraHelper.CalculateOrthographicSize(boundo));
	}

	#endregion

	public void ResetToStartSize()
	{
		lastSize = camComp.orthographicSize = sizeOnStart;
	}

	#region Camera FX

	[Button(ButtonSizes.Medium)]
	public void AddColourBlindFilter()
	{
		gameObject.AddComponent<ColorBlindFilter>();
	}

	float shakeFrequency = 10f;
	float shakeMagnitude = 1f;
	float shakeDuration = 0f;
	float lastShakeDuration = 0f;

	bool isLongShaking = false;
	Coroutine shakeRoutine = null;

	public void StartShake(float magnitude)
	{
		if (isLongShaking) return;
		isLongShaking = true;
		StartCoroutine(_LongShake(magnitude));
	}

	public void StopShake(bool instant = false)
	{
		isLongShaking = false;
		if (instant) trueCamTransform.localPosition = Vector3.zero;
	}

	IEnumerator _LongShake(float magnitude)
	{
		while (isLongShaking) {
			trueCamTransform.localPosition = PerlinShake(shakeFrequency, magnitude);
			yield return null;
		}
		trueCamTransform.localPosition = Vector3.zero;
	}

	public void Shake(float time = 0.2f, float magnitude = 2f)
	{
		if (shakeDuration < time) {
			lastShakeDuration = time;
			shakeDuration = time;
			shakeMagnitude = magnitude;
		} else {
			shakeMagnitude++;
		}

		if (shakeRoutine != null) StopCoroutine(shakeRoutine);
		shakeRoutine = StartCoroutine(_Shake());
	}

	IEnumerator _Shake()
	{
		while (shakeDuration > 0f) {
			trueCamTransform.localPosition = PerlinShake(shakeFrequency, shakeMagnitude) * (shakeDuration / lastShakeDuration);
			shakeDuration -= Time.deltaTime;
			yield return null;
		}
		trueCamTransform.localPosition = Vector2.zero;
	}

	public Vector2 PerlinShake(float frequency, float magnitude)
	{
		if (!Pikuniku.Persistence.Settings.S.allowScreenshake) return Vector2.zero;

		Vector2 pos;
		float t = Time.time * frequency;

		pos.x = Mathf.Clamp01(Mathf.PerlinNoise(t, 0f)) - 0.5f;
		pos.y = Mathf.Clamp01(Mathf.PerlinNoise(0f, t)) - 0.5f;
		pos *= magnitude;

		return pos;
	}

	virtual public void DeathScreenshake(float duration, float maxOffset) {}

	#endregion
}
