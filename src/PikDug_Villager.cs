/*
 * Plays one looping idle animation on its sprite every frame; the manager enables these objects
 * when the mini-game starts and disables them when it ends.
 */
using UnityEngine;
public class PikDug_Villager : MonoBehaviour
{
	public PikDug_Animation animation_neutral;
	private PikDug_Animation currentAnimation;

	public SpriteRenderer spriteRenderer;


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
	public void OnAnimationSwitch()
	{
		currentAnimation.Reset(spriteRenderer);
	}
}
