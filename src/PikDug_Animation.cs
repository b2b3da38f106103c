/*
 * Holds a looping list of sprites and steps through it on a timer, showing one frame every
 * refreshRate seconds.
 */
using System;
using UnityEngine;
[Serializable]
public class PikDug_Animation
{
	private float nextAnimationRefresh = 0;
	[Space]
	public Sprite[] sprites;

	public float refreshRate = 0.2f;

	/// <summary>
	/// Starts at -1 so the first update shows frame 0; the list needs at least one sprite.
	/// </summary>
	private int CurrentIndex = -1;

	public void UpdateSprite(SpriteRenderer spriteRenderer)
	{
		if (nextAnimationRefresh > Time.time)
			return;

		CurrentIndex++;
		if (CurrentIndex >= sprites.Length)
			CurrentIndex = 0;


		spriteRenderer.sprite = sprites[CurrentIndex];
		nextAnimationRefresh = Time.time + refreshRate;
	}

	public void Reset(SpriteRenderer spriteRenderer)
	{
		CurrentIndex = -1;
		nextAnimationRefresh = 0;
		UpdateSprite(spriteRenderer);
	}
}
