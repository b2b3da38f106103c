/*
 * Door whose opening coroutine walks the NPC onto the elevator, eases the fence open, waits for
 * the NPC to arrive, and closes the fence. It then sends the platform up or down and, for scene
 * doors, starts a smooth scene transition one second later. The action module stays disabled from
 * the first step on, so the door cannot be used again during the sequence.
 */
using System.Collections;
using UnityEngine;

public class Metro_Entrance : Door
{
	public enum ElevatorDirection
	{
		DOWN,
		UP
	}

	public Transform FenceTransform;

	public Transform BackgroundTransform;

	public Vector3 Fence_NormalScale;

	public Vector3 Fence_OpenScale;

	public float FenceDuration = 0.5f;

	public float ElevatorSpeed = 1f;

	public Rigidbody2D platform;

	public ElevatorDirection direction;

	public SFX_Object SFX_OpenDoor;

	public SFX_Object SFX_CloseDoor;

	public SFX_Object SFX_Ascend;

	public SFX_Object SFX_OnStart;

	public override IEnumerator _Open(NPC npc)
	{
		actionModule.enabled = false;
		npc.WalkTo(BackgroundTransform.position);
		GameManager.SoundSystem.PlayW_SFX(SFX_OpenDoor, FenceTransform.position);
		// The fence eases open over FenceDuration seconds of frame time; the exact open scale is
		// set after the loop because the last step stops short of a factor of 1.
		for (float i = 0f; i < FenceDuration; i += Time.deltaTime)
		{
			float lerpFactor = i / FenceDuration;
			FenceTransform.localScale = Vector3.Lerp(Fence_NormalScale, Fence_OpenScale, EasingFunction.EaseOutCubic(0f, 1f, lerpFactor));
			yield return null;
		}
		FenceTransform.localScale = Fence_OpenScale;
		// The fence closes only after the NPC reports it has reached the background point.
		while (!npc.onTarget)
		{
			yield return null;
		}
		// The NPC is placed just in front of the background depth, and the camera stops following
		// so it stays put while the platform moves.
		npc.SetDepth(BackgroundTransform.position.z - 0.2f);
		LevelSpecific.S.PikuCam.shouldFollow = false;
		yield return Yields.WaitForASemiSec;
		GameManager.SoundSystem.PlayW_SFX(SFX_CloseDoor, FenceTransform.position);
		for (float i = 0f; i < FenceDuration; i += Time.deltaTime)
		{
			float lerpFactor2 = i / FenceDuration;
			FenceTransform.localScale = Vector3.Lerp(Fence_OpenScale, Fence_NormalScale, EasingFunction.EaseOutCubic(0f, 1f, lerpFactor2));
			yield return null;
		}
		FenceTransform.localScale = Fence_NormalScale;
		GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Ascend, platform.transform);
		GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, platform.position);
		// The platform gets a constant velocity instead of a tween, and the direction field picks
		// its sign.
		platform.velocity = ((direction == ElevatorDirection.DOWN) ? Vector2.down : Vector2.up) * ElevatorSpeed;
		yield return Yields.WaitForASec;
		if (DoorType == DoorTypeEnum.TO_SCENE)
		{
			TransitionModule.S.SceneTransition_Smooth(NextScene.SceneName, true, 1.3f, TransitionModule.S.GetTransition(TransitionExit), null);
		}
	}
}
