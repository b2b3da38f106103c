/*
 * Draws the mini-game character by ticking one of two PikDug_Animation loops each frame; Walk and
 * Rest swap between them and restart the new loop at its first frame.
 */
using Sirenix.OdinInspector;
using UnityEngine;
public class PikDug_Piku : MonoBehaviour
{
	public Transform selfTransform;
	public PikDug_Animation animation_neutral;
	public PikDug_Animation animation_walk;
	private PikDug_Animation currentAnimation;

	public SpriteRenderer spriteRenderer;

	private bool isWalking = false;

	public void Start()
	{
		currentAnimation = animation_neutral;
	}
	public void Update()
    {
		UpdateSprite();
	}

	public void UpdateSprite()
	{
		currentAnimation.UpdateSprite(spriteRenderer);
	}

    [Button(ButtonSizes.Small)]
    public void Switch()
	{
		if(currentAnimation == animation_neutral)
		{
			currentAnimation = animation_walk;
		}
		else
		{
			currentAnimation = animation_neutral;
		}
		OnAnimationSwitch();
	}
	public void OnAnimationSwitch()
	{
		currentAnimation.Reset(spriteRenderer);
	}
	public void Flip(int direction)
	{
		// Only -1 faces left; any other value faces right.
		spriteRenderer.flipX = direction == -1;
	}
	public void Walk()
	{
		// The isWalking guard lets the manager call Walk on every move without restarting the walk
		// loop at each tile.
		if (isWalking)
			return;

		isWalking = true;
		currentAnimation = animation_walk;
		OnAnimationSwitch();
	}
	public void Rest()
	{
		if (!isWalking)
			return;

		isWalking = false;
		currentAnimation = animation_neutral;
		OnAnimationSwitch();
	}
}
