/*
 * Staggers Show or Hide across a list of buttons: each coroutine calls the method on every button
 * whose GameObject is active, waits 0.05 s of real time between buttons, then waits
 * Yields.WaitFor0_2Sec.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class UI_ButtonList : MonoBehaviour
{
	public UI_Button[] buttons;

	private WaitForSeconds delay = new WaitForSeconds(0.05f);

	[Button(ButtonSizes.Medium)]
	public void Show()
	{
		StartCoroutine(_Show());
	}

	[Button(ButtonSizes.Medium)]
	public void Hide()
	{
		StartCoroutine(_Hide());
	}

	IEnumerator _Show()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			// Inactive buttons are skipped without waiting, so they add no delay.
			if(!buttons[i].gameObject.activeSelf)
				continue;
			
			buttons[i].Show();
			// Real time is used, so the stagger also runs while the time scale is 0.
			yield return new WaitForSecondsRealtime(0.05f);
		}

		yield return Yields.WaitFor0_2Sec;

	}

	IEnumerator _Hide()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if(!buttons[i].gameObject.activeSelf)
				continue;
			
			buttons[i].Hide();
			yield return new WaitForSecondsRealtime(0.05f);
		}

		yield return Yields.WaitFor0_2Sec;

	}
}
