/*
 * Slides a coin counter panel horizontally between HiddenPosition and ShowPosition and steps its
 * displayed number toward the stored credit. AddCredit, Open, Close and the Force variants set
 * flags and re-enable the component. Update then opens or closes the panel, steps the number once
 * it is fully open, and disables itself once it is closed with nothing pending. Credit and
 * lifetime collected coins are saved through DataManager on every change.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using TMPro;
using Pikuniku.Achievements;
using Pikuniku.Persistence;

public class CoinsManager : MonoBehaviour
{
	public AudioSource AS;
	public RectTransform wrapper;
	public float HiddenPosition;
	public float ShowPosition;

	float CurrentPosition;
	public bool ShouldOpen;
	public bool ForceOpen;

	bool isFullyOpen;
	bool isFullyClosed;

	public RectTransform CoinRect;
	public TextMeshProUGUI creditText;
	public int CollectedCount;
	public int CurrentCredit;
	public int TextCredit;
	bool isAddingCredit;
	public float speed = 15.0f;

	/// <summary>
	/// Counts down frames between one-step changes of the displayed number, and is reset to
	/// frameCooldown after each step.
	/// </summary>
	int lerpFrameCooldown;
	public int frameCooldown = 15;
	public int maxAddText = 1;

	/// <summary>
	/// Restarted on every displayed step, so the panel stays open until this one-second timer
	/// reports done after the last increment.
	/// </summary>
	private Timer ModTimer = new Timer {duration = 1f};

	public void Start()
	{
		CurrentPosition = HiddenPosition;
	}

	public void UpdateManager()
	{
		// Snaps the displayed number to the credit with no counting animation.
		TextCredit = CurrentCredit;
		UpdateCreditText();
	}

	public void Update()
	{
		// Any of the three flags holds the panel open. Once it is fully open, the else branch
		// needs all of them false, so nothing moves.
		if (!isFullyOpen &&
		    (ShouldOpen ||
		     ForceOpen ||
		     isAddingCredit))
		{
			isFullyOpen = OpenLerp();
		}
		else
		{
			if (!isFullyClosed &&
			    !ShouldOpen &&
			    !ForceOpen &&
			    !isAddingCredit)
			{
				isFullyClosed = CloseLerp();
			}
		}

		if (isFullyOpen && isAddingCredit)
		{
			// The &= can only clear the flag here: it stays set while the number is still counting
			// or the timer is running.
			isAddingCredit &= !LerpTextCredit() || !ModTimer.IsDone();
		}

		// Disabling stops Update, so every public state change sets enabled back to true.
		if (!isAddingCredit && !ForceOpen && !ShouldOpen &&
		    isFullyClosed)
		{
			DisableScript();
		}
	}

	public void UpdateCreditText()
	{
		creditText.text = TextCredit.ToString();
	}


	/// <summary>
	/// Each frame covers deltaTime*speed of the remaining distance, about 0.25 at 60 fps with speed
	/// 15. Within 1 unit it snaps and returns true. Only x is driven, and y is forced to 0.
	/// </summary>
	public bool OpenLerp()
	{
		if (!MathHelpers.Approximate(CurrentPosition, ShowPosition, 1f))
		{
			CurrentPosition = Mathf.Lerp(CurrentPosition, ShowPosition, Time.deltaTime * speed);
			wrapper.anchoredPosition = CurrentPosition * Vector2.right;
			return false;
		}

		CurrentPosition = ShowPosition;
		wrapper.anchoredPosition = CurrentPosition * Vector2.right;
		return true;
	}

	public bool CloseLerp()
	{
		if (!MathHelpers.Approximate(CurrentPosition, HiddenPosition, 1f))
		{
			CurrentPosition = Mathf.Lerp(CurrentPosition, HiddenPosition, Time.deltaTime * speed);
			wrapper.anchoredPosition = CurrentPosition * Vector2.right;
			return false;
		}

		CurrentPosition = HiddenPosition;
		wrapper.anchoredPosition = CurrentPosition * Vector2.right;
		return true;
	}

	public void DisableScript()
	{
		enabled = false;
	}

	/// <summary>
	/// Both "fully" flags are cleared so that Update runs the open path again. OpenLerp returns
	/// true at once if the panel is already shown.
	/// </summary>
	public void AddCredit(int HowMuch, bool fromWorld = false)
	{
		isAddingCredit = true;
		CurrentCredit += HowMuch;
		isFullyOpen = false;
		isFullyClosed = false;
		DataManager.Set("Credit", CurrentCredit);
		enabled = true;

		// Zero and negative amounts (RemoveCredit) still change and save the credit, but they skip
		// the collected total and the achievement update.
		if (HowMuch < 1)
		{
			return;
		}
		CollectedCount += HowMuch;
		DataManager.Set("CollectedCoins", CollectedCount);
		AchievementManager.S.UpdateCoins(CollectedCount);
	}

	public void RemoveCredit(int HowMuch)
	{
		AddCredit(-HowMuch);
	}


	/// <summary>
	/// Steps once per frameCooldown+1 calls. With frameCooldown 15 and maxAddText 1, adding 12
	/// coins steps on call 1, then every 16 calls, finishing after 177 calls.
	/// </summary>
	public bool LerpTextCredit()
	{
		if (CurrentCredit == TextCredit)
		{
			return true;
		}

		if (lerpFrameCooldown == 0)
		{
			TextCredit = (int)Mathf.MoveTowards(TextCredit, CurrentCredit, maxAddText);
			UpdateCreditText();
			lerpFrameCooldown = frameCooldown;
			ModTimer.Start(true);
			// Rewinds the clip so that each step replays the sound from its start.
			AS.time = 0;
			AS.Play();
		}
		else
		{
			lerpFrameCooldown--;
		}
		return CurrentCredit == TextCredit;
	}

	[Button(ButtonSizes.Small)]
	public void Open()
	{
		ShouldOpen = true;
		isFullyOpen = false;
		isFullyClosed = false;
		enabled = true;
	}

	[Button(ButtonSizes.Small)]
	public void Close()
	{
		ShouldOpen = false;
		isFullyClosed = false;
		isFullyOpen = false;
		enabled = true;
	}

	[Button(ButtonSizes.Small)]
	public void DebugAddTwelve()
	{
		AddCredit(12);
	}

	/// <summary>
	/// ForceOpen keeps the panel up even after Close clears ShouldOpen, until Force_Close.
	/// </summary>
	public void Force_Open()
	{
		ForceOpen = true;
		Open();
	}

	public void Force_Close()
	{
		ForceOpen = false;
		Close();
	}

}
