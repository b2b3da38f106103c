/*
 * Each physics step, eases the camera rig toward the enabled CamBounds' centre and fitted size if
 * there is one; otherwise it frames TargetToFollow alone or the midpoint of both targets, zooming
 * out to fit them. The result is clamped to the world bounds, applied to the rig and orthographic
 * size, and cached in lastPosition and lastSize, and the camera position is published as a global
 * shader vector.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Pikuniku;


public class PikuCamera_Multiplayer : PikuCamera
{
	[FormerlySerializedAs("transformToFollow")]
	public Transform TargetToFollow;
	public Transform TargetToFollow_2nd;

	protected Bounds calculationBounds = new Bounds();
	protected Bounds firstPBounds = new Bounds();
	protected Bounds secondPBounds = new Bounds();

	/// <summary>
	/// How quick the camera matches the target position
	/// </summary>
	public float lerpSpeed_position = 10f;
	public float lerpSpeed_size = 5f;

	void Start()
	{
		sizeOnStart = camComp.orthographicSize;

		if (TargetToFollow != null && shouldFollow) {
			lastPosition = TargetToFollow.position;
		} else {
			lastPosition = camRig.position;
		}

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
		return pos;
	}

	void FixedUpdate()
	{
		float delta = Time.fixedDeltaTime;
		UpdateRect();
		Vector3 pos = camRig.position;
		float size = camComp.orthographicSize;

		//do camera bounds
		if (camBounds && camBounds.enabled) {
			pos.x = Mathf.Lerp(camRig.position.x, camBounds.position.x, delta * (lerpSpeed_position / 3));
			pos.y = Mathf.Lerp(camRig.position.y, camBounds.position.y, delta * (lerpSpeed_position / 3));

			size = Mathf.Lerp(camComp.orthographicSize, CameraHelper.CalculateOrthographicSize(camBounds.size), delta * lerpSpeed_size);
		} else {

			if (shouldFollow)
			{
				if (TargetToFollow_2nd)
				{
					Vector2 centerPos = (TargetToFollow.position + TargetToFollow_2nd.position) / 2f;
					calculationBounds.center = centerPos;
					calculationBounds.size = Vector3.zero;
					// Width and height are the targets' separation on each axis, and 10 is then
					// added on all three axes as margin. Targets at (0,0) and (20,6) give a centre
					// of (10,3) and a size of (30,16,10).
					calculationBounds.size = Vector2.right * Mathf.Abs(TargetToFollow.position.x - TargetToFollow_2nd.position.x) +
											  Vector2.up * Mathf.Abs(TargetToFollow.position.y - TargetToFollow_2nd.position.y);
					calculationBounds.size += Vector3.one * 10f;
					pos = calculationBounds.center;

					// The goal size is held between sizeOnStart and 100, and the lerp only eases
					// toward it.
					size = Mathf.Lerp(camComp.orthographicSize, Mathf.Clamp(CameraHelper.CalculateOrthographicSize(calculationBounds), sizeOnStart, 100), delta * lerpSpeed_size);

				} else
				{
					pos = TargetToFollow.position;
					size = Mathf.Lerp(camComp.orthographicSize, sizeOnStart, delta * lerpSpeed_size);
					size = Mathf.Clamp(size, 1, 20);
				}
			}

			// With a fixed step of 0.02 and lerpSpeed_position 10, each step covers 10% of the gap
			// to the goal plus offset.
			pos.x = Mathf.Lerp(camRig.position.x, pos.x + offset.x, delta * (lerpSpeed_position / 2f));
			pos.y = Mathf.Lerp(camRig.position.y, pos.y + offset.y, delta * (lerpSpeed_position / 2f));
		}

		ClampToWorldBounds(ref pos);
		pos.z = camRig.position.z;
		camRig.position = pos;
		camComp.orthographicSize = size;
		lastPosition = pos;
		lastSize = size;
		Shader.SetGlobalVector(_CameraPositionID, transform.position);
	}
}
