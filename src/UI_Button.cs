/*
 * Menu button that moves between a hidden and a shown position and fades its background, text and
 * outline along one lerp value from 0 to 1. Show and Hide set TO_SHOW or TO_HIDE with a duration
 * scaled by how far lerp still has to go, then enable the component. UpdateAnimation moves lerp
 * with unscaled time and settles into SHOWING or HIDING, and UpdateComponents maps lerp onto the
 * visuals. Start sizes the button to the text's preferred size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class UI_Button : MonoBehaviour
{
	public RectTransform rect_button;
	public Button button;

	public Shadow shadow;
	public Outline outline;
	public TextMeshProUGUI text;
	public Image img_background;

	public bool showOnstart = true;

	[Space]
	public float duration_show = 0.2f;
	public float duration_hide = 0.2f;

	public enum ButtonState
	{
		SHOWING,
		TO_SHOW,
		HIDING,
		TO_HIDE
	}
	private bool isShowing;
	
	public ButtonState currentState;
	
	private float currentTime;

	public Vector2 position_normal = new Vector2(5,-5);
	public Vector2 position_disabled = new Vector2(250,-5);

	public Vector2 shadow_normal = new Vector2(0,0);
	public Vector2 shadow_disabled = new Vector2(0,0);

	public float outlineSize = 5;

	/// <summary>
	/// Current show amount, from 0 hidden to 1 shown; Show and Hide derive their durations from it.
	/// </summary>
	public float lerp = 1;

	public Color color_bg = Color.white;
	public Color color_text = Color.black;

	private float currentDuration;
	
	private bool hasTextChanged = false;
	private bool shadowAndOutline_enabled = false;

	private void OnEnable()
	{
		// The listener exists only between enable and disable; hasTextChanged is set so that Start
		// resizes the button.
		TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
		hasTextChanged = true;
	}

	private void OnDisable()
	{
		TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
		text.ForceMeshUpdate();
	}
	
	void ON_TEXT_CHANGED(Object obj)
	{
		// The event fires for every TextMeshPro text, so only this button's text counts.
		if (obj == text)
		{
			hasTextChanged = true;
			Debug.Log("it changed...");
		}
	}

	void Start()
	{
		if (hasTextChanged)
		{
			rect_button.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight);
			hasTextChanged = false;
		}
	}

	void Update()
	{
	}

	void UpdateAnimation()
	{
		switch (currentState)
		{
			case ButtonState.SHOWING:
				lerp = 1;
				enabled = false;
				break;
			case ButtonState.HIDING:
				lerp = 0;
				enabled = false;
				break;
			case ButtonState.TO_HIDE:
				// With currentDuration 0.2 and currentTime 0.05, lerp is 0.75; time is added after
				// the value is read, so the first step uses 0.
				lerp = 1 - (currentTime / currentDuration); 
				if (lerp <= 0)
				{
					lerp = 0;
					currentState = ButtonState.HIDING;
				}
				
				currentTime += Time.unscaledDeltaTime;
				break;
			case ButtonState.TO_SHOW:
				lerp = (currentTime / currentDuration); 

				if (lerp >= 1)
				{
					lerp = 1;
					currentState = ButtonState.SHOWING;
				}
				
				currentTime += Time.unscaledDeltaTime;
				break;
		}
		
		UpdateComponents(lerp);
	}
	
	void UpdateComponents(float lerpFactor)
	{
		rect_button.anchoredPosition = Vector2.Lerp(position_disabled, position_normal, lerpFactor);
		
		// Below 0.5 the background alpha rises from 0 to 1 with the text hidden. Above 0.5 the
		// outline and shadow come on, the outline grows to outlineSize and the text fades in; lerp
		// 0.75 gives outline 2.5 and text alpha 0.5.
		if (lerpFactor < 0.5f)
		{
			// The flag makes the toggles run only when lerp crosses 0.5, not on every call.
			if (shadowAndOutline_enabled)
			{
				outline.enabled = false;
				shadow.enabled = false;
				
				color_text.a = 0;
				text.color = color_text;
				
				shadowAndOutline_enabled = false;
			}
			
			color_bg.a = Mathf.Lerp(0, 1, lerpFactor * 2);
			img_background.color = color_bg;
		}
		else
		{
			if (!shadowAndOutline_enabled)
			{
				outline.enabled = true;
				shadow.enabled = true;

				shadowAndOutline_enabled = true;

				color_bg.a = 1;
				img_background.color = color_bg;
			}

			outline.effectDistance = Vector2.one * outlineSize * ((lerpFactor - 0.5f) * 2);

			color_text.a = (lerpFactor - 0.5f) * 2;
			text.color = color_text;
		}
	}

	[Button(ButtonSizes.Medium)]
	public void Show()
	{
		// A show already under way or finished is not restarted.
		if (currentState == ButtonState.SHOWING || currentState == ButtonState.TO_SHOW)
			return;
		
		// Scaled by the distance left: from lerp 0.5 with duration_show 0.2, the show takes 0.1 s.
		currentDuration = (1 - lerp) * duration_show;
		currentTime = 0;
		currentState = ButtonState.TO_SHOW;
		
		enabled = true;
	}

	[Button(ButtonSizes.Medium)]
	public void Hide()
	{
		if(currentState == ButtonState.HIDING || currentState == ButtonState.TO_HIDE)
			return;
		
		// The hide duration is proportional to lerp, so a half-shown button hides in half of
		// duration_hide.
		currentDuration = (lerp * duration_hide);
		currentTime = 0;
		currentState = ButtonState.TO_HIDE;
		
		enabled = true;
	}
}
