/*
 * Cycles spriteRenderer through sprites, advancing one frame every delay seconds and wrapping back
 * to the first. The component is enabled only while the visibility detector reports it visible.
 */
using UnityEngine;

public class HQ_ScreenAnimation : MonoBehaviour {

	public SpriteRenderer spriteRenderer;
	public Sprite[] sprites;
	public VisibilityDetector vd;

	private int currentIndex = 0;
	public float delay = 0.5f;
	private float nextTick = 0f;

	// Use this for initialization
	void Start () {
		vd.Event_OnVisibilityChange += OnVisibilityChanged;
	}
	
	// Update is called once per frame
	void Update () {
		// nextTick starts at 0, so the first Update switches straight to index 1.
		if (nextTick < Time.time) {
			currentIndex++;
			if (currentIndex >= sprites.Length) {
				currentIndex = 0;
			}
			spriteRenderer.sprite = sprites [currentIndex];
			nextTick = Time.time + delay;
		}
	}

	private void OnVisibilityChanged(bool isVisible) {
		this.enabled = isVisible;
		if (isVisible) {
			// Becoming visible again restarts the delay, so no frame skip happens the moment the
			// screen reappears.
			nextTick = Time.time + delay;
		}
	}
}
