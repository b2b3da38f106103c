/*
 * Raises water in steps: each Add lifts the target y scale by toAdd, up to 1, and wakes Update,
 * which eases the transform's y toward that target. With toAdd 0.05, twenty calls from 0 reach 1
 * and set isDone.
 */
using Pikuniku;

using UnityEngine;

public class GrowingWater : MonoBehaviour
{
	public bool isDone;
	public float step = 0f;

	public Transform waterTransform;
	public float toAdd = 0.05f;
	public Vector3 scaleOnStart = Vector3.zero;
	private Vector3 tempScale = Vector3.zero;

	public void Start()
	{
		scaleOnStart = waterTransform.localScale;
		tempScale = scaleOnStart;

		step = waterTransform.localScale.y;
		tempScale.y = step;
	}

	public void Add()
	{
		if (isDone)
		{
			return;
		}

		step += toAdd;
		if (step >= 1.0f)
		{
			step = 1.0f;
			isDone = true;
		}

		enabled = true;
	}

	public void Update()
	{
		if (waterTransform.localScale.y < step)
		{
			tempScale.y = step;
			waterTransform.localScale = Vector3.Lerp(waterTransform.localScale, tempScale, Time.deltaTime * 1.0f);
		}
		else
		{
			enabled = false;
		}
	}
}
