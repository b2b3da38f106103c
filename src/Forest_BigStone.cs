/*
 * Breaks a big stone into debris. Start shares one material instance across all debris renderers,
 * hides them and disables Update. Explode destroys the rock object, plays particles, and throws
 * each debris piece at a random velocity. After `pause` seconds the shared material's alpha drops
 * each frame, and when it reaches 0 this whole object is destroyed.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Forest_BigStone : MonoBehaviour 
{
	public GameObject BigRockTransform;
	public Rigidbody2D[] DebrisRB;
	public Renderer[] DebrisRenderer;
	public ParticleSystem particles;

	public Material debrisMat;

	private float CurrentTime;

	public Color debrisColor;

	public float DebrisMaxVelocity = 5F;
	public float pause = 1f;

	#region H4X
	private float debrisAlpha = 1;
	private float fadeSpeed = 1f;
	#endregion

	#region MonoBehaviour
	
	private void Start()
	{	
		SetDebrisMat();
		// Update stays off until Explode.
		enabled = false;
	}

	private void Update()
	{
		if (CurrentTime >= pause)
		{
			if (FadeDebris())
			{
				Destroy(gameObject);
			}
		}
		else
			CurrentTime += Time.deltaTime;
	}
	#endregion

	#region Methods
	[ButtonAttribute(ButtonSizes.Medium)]
	public void Explode()
	{
		Destroy(BigRockTransform);
		particles.Play();
		
		Vector2 velocity;

		for (int i = 0; i < DebrisRB.Length; i++)
		{
			DebrisRenderer[i].enabled = true;
			// Each axis is drawn independently within ±DebrisMaxVelocity, so the diagonal speed
			// can reach about 1.41 times that value.
			velocity.x = Random.Range(-DebrisMaxVelocity, DebrisMaxVelocity);
			velocity.y = Random.Range(-DebrisMaxVelocity, DebrisMaxVelocity);
			DebrisRB[i].simulated = true;
			DebrisRB[i].velocity = velocity;
		}
		
		enabled = true;
	}

	public bool FadeDebris()
	{
		// Alpha drops one unit per second, so a starting alpha of 1 fades out in about a second
		// after the pause.
		debrisColor.a -= Time.deltaTime;
		debrisMat.color = debrisColor;
		return debrisColor.a <= 0f;
	}

	public void SetDebrisMat()
	{
		// `.material` gives renderer 0 its own instance; assigning that instance as every
		// renderer's sharedMaterial makes one color change fade all the debris.
		debrisMat = DebrisRenderer[0].material;
		debrisColor = debrisMat.color;
		for (int i = 0; i < DebrisRenderer.Length; i++)
		{
			DebrisRenderer[i].sharedMaterial = debrisMat;
			DebrisRenderer[i].enabled = false;
		}
	}
	#endregion
}
