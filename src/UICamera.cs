/*
 * Sets itself as the static S in Awake, and at Start gives each root Canvas without a camera
 * selfCam as its worldCamera.
 */
using UnityEngine;

using Sirenix.OdinInspector;

public class UICamera : MonoBehaviour
{
	public Camera selfCam;

	public static UICamera S;

	void Awake()
	{
		S = this;
	}

	[Button(ButtonSizes.Medium)]
	void SetCanvasCamera()
	{
		Canvas[] canvases = FindObjectsOfType<Canvas>();
		for (int i = 0; i < canvases.Length; i++)
		{
			if (!canvases[i].worldCamera && canvases[i].isRootCanvas)
			{
				canvases[i].worldCamera = selfCam;
			}
		}
	}

	void Start()
	{
		SetCanvasCamera();
	}
}
