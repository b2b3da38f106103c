/*
 * Plays a slideshow: each slide's picture eases in from beforePosition to shownPosition while the
 * previous pooled picture eases out to afterPosition. The slide's dialogue lines are then typed
 * one character per frame into a bubble that resizes to fit each line, and each line waits for
 * player 0's button 5 before continuing. After the last slide, the bubble closes and the final
 * picture slides out. Pictures are reused from picturePool in rotation.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlideshowManager : MonoBehaviour
{
	public static SlideshowManager S;

	[System.Serializable]
	public class PictureObject
	{
		public RectTransform rectTran;
		public Image image;
	}
	public PictureObject[] picturePool;

	public Vector2 beforePosition;
	public Vector2 shownPosition = new Vector2(0.0f, 100.0f);
	public Vector2 afterPosition;
	public float pictureSlideDuration = 0.5f;

	public RectTransform fakeText_rect;
	public TextMeshProUGUI fakeText_text;
	public RectTransform text_rect;
	public TextMeshProUGUI text_text;
	Vector3 OpenScale = new Vector3(1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Only x is zero, so the bubble opens and closes horizontally.
	/// </summary>
	Vector3 ClosedScale = new Vector3(0.0f, 1.0f, 1.0f);

	[System.Serializable]
	public class Slideshow
	{
		public Slideshow_Slide[] slides;
	}
	[System.Serializable]
	public class Slideshow_Slide
	{
		public dialogueSegment segment;
		public Sprite image;
	}

	public Slideshow DebugSlideshow;

	public void Awake()
	{
		S = this;
	}
	public void Launch(Slideshow slideshow)
	{
		StartCoroutine(_Launch(slideshow));
	}
	public IEnumerator _Launch(Slideshow slideshow)
	{
		text_rect.localScale = ClosedScale;
		text_text.SetText(string.Empty);
		int stade = 0;
		int picturePoolStade = 0;

		// Every pooled picture starts off-screen at beforePosition.
		for (int i = 0; i < picturePool.Length; i++)
        {
			picturePool[i].rectTran.anchoredPosition = beforePosition;
		}

		for (int i = 0; i < slideshow.slides.Length; i++)
		{
			picturePool[picturePoolStade].rectTran.anchoredPosition = beforePosition;
			picturePool[picturePoolStade].image.sprite = slideshow.slides[i].image;
			bool isFirstOne = i == 0 ? true : false;

			//SLIDE THE PICTURE
			for (float t = 0.0f; t < pictureSlideDuration; t += Time.deltaTime)
			{
				// EaseOutQuart gives 0–1 progress. The exact end position is set after the loop,
				// because t stops short of the duration.
				picturePool[picturePoolStade].rectTran.anchoredPosition = Vector2.Lerp(beforePosition, shownPosition, EasingFunction.EaseOutQuart(0.0f, 1.0f, t / pictureSlideDuration));
				if(!isFirstOne)
				{
					// The previous picture's index wraps around; for example, index 0 in a pool of
					// 3 gives Repeat(-1,3) = 2.
					picturePool[(int)Mathf.Repeat(picturePoolStade - 1, picturePool.Length)].rectTran.anchoredPosition = Vector2.Lerp(shownPosition, afterPosition, EasingFunction.EaseOutQuart(0.0f, 1.0f, t / pictureSlideDuration));
				}
				yield return null;
			}
			picturePool[picturePoolStade].rectTran.anchoredPosition = shownPosition;


			//SHOW DIAL
			DialRow dialTemp;
            // dialType chooses the scene or location dialogue list, and segment.ID indexes into
            // it.
            if (slideshow.slides[i].segment.dialType == dialogueType.SceneSpecific)
            {
				dialTemp = LevelSpecific.S.SceneDialogues.list[slideshow.slides[i].segment.ID].GetRow();
			}
			else
            {
				dialTemp = LevelSpecific.S.LocationDialogues.list[slideshow.slides[i].segment.ID].GetRow();
			}

			var dialItems = dialTemp.GetLocalDial(GameManager.CurrentLanguage).LINES;

			// The bubble opens only with the first slide and stays open for the rest.
			if (isFirstOne)
				StartCoroutine(_OpenBubble());

			for (int l = 0; l < dialItems.Length; l++)
			{
				text_text.maxVisibleCharacters = 0;
				text_text.SetText(dialItems[l].cleanLine);
				fakeText_text.SetText(dialItems[l].cleanLine);
				// One frame passes so that fakeText's preferred size and text_text's textInfo
				// reflect the new line.
				yield return null;

				// Lines taller than 50 or wider than 750 get width 750 so they wrap; otherwise the
				// width is ceil+1. Example: 312.4×30 gives (314,31).
				SetBubbleSize(new Vector2(fakeText_text.preferredHeight>50.0f || fakeText_text.preferredWidth > 750.0f ? 750 : Mathf.CeilToInt(fakeText_text.preferredWidth) + 1, Mathf.CeilToInt(fakeText_text.preferredHeight) + 1), 0.15f);

				int totalVisibleCharacters = text_text.textInfo.characterCount;
				int counter = 0;
				int visibleCount = 0;
				bool done = false;

				yield return null;
				while (!done)
				{
					// One character per frame. Example: 3 characters show 0, 1, 2, 3 over four
					// frames before done.
					visibleCount = counter % (totalVisibleCharacters + 1);
					text_text.maxVisibleCharacters = visibleCount;
					if (visibleCount >= totalVisibleCharacters)
						done = true;
					counter += 1;
					yield return null;
				}
				// Typing cannot be skipped; the button is read only after the whole line is
				// visible.
				while (!GameManager.players(0).GetButtonDown(5))
				{
					yield return null;
				}
			}


			//CLOSE AND DESCEND PICTURE
			if (i == slideshow.slides.Length-1)
			{
				StartCoroutine(_CloseBubble());
				for (float t = 0.0f; t < pictureSlideDuration; t += Time.deltaTime)
				{
					picturePool[picturePoolStade].rectTran.anchoredPosition = Vector2.Lerp(shownPosition, afterPosition, EasingFunction.EaseOutQuart(0.0f, 1.0f, t / pictureSlideDuration));
					yield return null;
				}
				picturePool[picturePoolStade].rectTran.anchoredPosition = afterPosition;
			}
			// Advances to the next pooled picture, wrapping at the pool's end.
			picturePoolStade = (int)Mathf.Repeat(picturePoolStade + 1, picturePool.Length);
			stade++;
		}
	}


	/// <summary>
	/// Both bubble animations take 0.2 s and finish by setting the exact end scale.
	/// </summary>
	IEnumerator _OpenBubble()
	{
		for(float i = 0.0f; i < 0.2f;i+= Time.deltaTime)
		{
			text_rect.localScale = Vector3.Lerp(ClosedScale, OpenScale, EasingFunction.EaseOutQuart(0.0f, 1.0f, i / 0.2f));
			yield return null;
		}
		text_rect.localScale = OpenScale;
	}
	IEnumerator _CloseBubble()
	{
		for (float i = 0.0f; i < 0.2f; i += Time.deltaTime)
		{
			text_rect.localScale = Vector3.Lerp(OpenScale, ClosedScale, EasingFunction.EaseOutQuart(0.0f, 1.0f, i / 0.2f));
			yield return null;
		}
		text_rect.localScale = ClosedScale;
	}

	public void SetBubbleSize(Vector2 newSize, float duration = 0.15f)
	{
		StartCoroutine(_SetBubbleSize(newSize, duration));
	}

	/// <summary>
	/// Eases from whatever size the bubble has when the call starts.
	/// </summary>
	IEnumerator _SetBubbleSize(Vector2 size, float duration)
	{
		Vector2 sizeOnStart = text_rect.sizeDelta;
		for (float i = 0.0f; i < duration; i += Time.deltaTime)
		{
			text_rect.sizeDelta = Vector2.Lerp(sizeOnStart, size, EasingFunction.EaseOutQuart(0.0f, 1.0f, i / duration));
			yield return null;
		}
		text_rect.sizeDelta = size;
	}
}
