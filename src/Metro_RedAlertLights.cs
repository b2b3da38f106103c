/*
 * Flashing red alarm lights. Start shares one material instance across all renderers and hides
 * them. LaunchRedAlert shows them and enables Update, which pulses the shared material's alpha,
 * and SetBlackMat swaps in the black material and stops the pulse.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Metro_RedAlertLights : MonoBehaviour
{
	public MeshRenderer[] meshRenderers;

	private Material mat_red;

	public Material mat_black;

	private Color color_red;

	[Range(0f, 1f)]
	public float redAlpha_min;

	[Range(0f, 1f)]
	public float redAlpha_max;

	public float speed = 1f;

	private void Start()
	{
		// Reading .material gives the first renderer its own instance, and assigning that instance
		// to every renderer makes one color change flash them all.
		mat_red = meshRenderers[0].material;
		color_red = mat_red.color;
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			meshRenderers[i].sharedMaterial = mat_red;
			meshRenderers[i].enabled = false;
		}
	}

	public void SetRenderers(bool shouldBeEnabled)
	{
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			meshRenderers[i].enabled = shouldBeEnabled;
		}
	}

	public void UpdateRedAlpha()
	{
		// Alpha ping-pongs between min and max: with min 0.2, max 0.8 and speed 1 it is 0.2 at
		// t=0, 0.8 at t=0.6 and back to 0.2 at t=1.2.
		color_red.a = redAlpha_min + Mathf.PingPong(Time.time * speed, redAlpha_max - redAlpha_min);
		mat_red.color = color_red;
	}

	[Button(ButtonSizes.Small)]
	public void LaunchRedAlert()
	{
		SetRenderers(true);
		base.enabled = true;
	}

	private void Update()
	{
		UpdateRedAlpha();
	}

	public void SetBlackMat()
	{
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			meshRenderers[i].sharedMaterial = mat_black;
		}
		base.enabled = false;
	}
}
