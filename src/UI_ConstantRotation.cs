/*
 * Spins a RectTransform around z by speed degrees per second of unscaled time.
 */
using UnityEngine;
	
public class UI_ConstantRotation : MonoBehaviour
{
	public RectTransform rectTransform;
	public float speed;

	private Vector3 currentRotation;
	
	void Update()
	{
		currentRotation.z += Time.unscaledDeltaTime * speed;
		rectTransform.localEulerAngles = currentRotation;
	}
}
