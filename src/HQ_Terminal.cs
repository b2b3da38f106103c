/*
 * A terminal that toggles when its button is held. Activating the action module starts a load: the
 * player character stays in place and looks at the terminal, and a load bar fills over
 * duration_hack seconds. Reaching full flips isOn, plays the matching sound and refreshes the
 * icon, while releasing the button early cancels. The component is enabled only during a load, so
 * Update runs only then. Every load ends through OnLoadEnd, which hides the bar, stops the rise
 * sound and gives back player input.
 */
using UnityEngine;

public class HQ_Terminal : BaseButton {

	public ActionModule am;
	public Transform transform_loadBar;
	public float duration_hack = 0.2f;
	private float currentTime = 0f;

	public Material mat_iconTrue;
	public Material mat_iconFalse;
	public MeshRenderer renderer_icon;
	
	public MeshRenderer renderer_loadBar;
	public MeshRenderer renderer_loadBar_bg;
	public AutoJuicer panelJuicer;

	public SFX_Object SFX_OnActivation;
	public SFX_Object SFX_OnDeactivation;
	public SFX_Object SFX_Rise;
	SoundSystem_SFXPlayer SP_Rise;

    /// <summary>
    /// Only x carries the fill ratio from 0 to 1, while y and z stay at 1.
    /// </summary>
    private Vector3 scale_loadBar = new Vector3(0f, 1f, 1f);

	protected override void Start () {
		base.Start ();

		am.Event_Activation += OnActionModuleActivation;

		scale_loadBar.x = 0f;
		transform_loadBar.localScale = scale_loadBar;

		renderer_loadBar.enabled = renderer_loadBar_bg.enabled = false;
		this.enabled = false;
	}

	public void OnActionModuleActivation(NPC npc, int param) {
		OnLoadStart ();
	}

	public void OnLoadStart() {
		SP_Rise = GameManager.SoundSystem.PlayW_SFX (SFX_Rise, panelJuicer.animatedTransform.position);

		LevelSpecific.S.Piku.BehaviorStart_StickTo (direction.none);
		LevelSpecific.S.Piku.LookIntenselyAt (am.SelfTransform);
		this.enabled = true;
		currentTime = 0f;
		scale_loadBar.x = 0f;
		transform_loadBar.localScale = scale_loadBar;

		renderer_loadBar.enabled = renderer_loadBar_bg.enabled = true;
	}

	/// <summary>
	/// When isDone is false the load was cancelled, so isOn and the icon stay as they were.
	/// </summary>
	public void OnLoadEnd(bool isDone) {
		if (isDone) {
			if (isOn) {
				TurnIt_OFF (false);
				GameManager.SoundSystem.PlayW_SFX (SFX_OnDeactivation, panelJuicer.animatedTransform.position);
			} else {
				TurnIt_ON (false);
				GameManager.SoundSystem.PlayW_SFX (SFX_OnActivation, panelJuicer.animatedTransform.position);
			}
			UpdateGraphics ();
		}

		if (SP_Rise != null) {
			SP_Rise.Stop ();
			// The reference is cleared so a later end does not stop this player again.
			SP_Rise = null;
		}

		scale_loadBar.x = 0f;
		transform_loadBar.localScale = scale_loadBar;

		renderer_loadBar.enabled = renderer_loadBar_bg.enabled = false;
		LevelSpecific.S.Piku.LookStopIntense (am.SelfTransform);
		LevelSpecific.S.Piku.PlayerInput ();
		this.enabled = false;
	}

	public void UpdateGraphics(bool instant = false) {
		if (!instant) {
			panelJuicer.Launch_Scale (Vector3.one * -0.2f, 0.2f, AutoJuicer.EasingTypes.SPRING);
		}

		if (isOn) {
			renderer_icon.sharedMaterial = mat_iconTrue;
		} else {
			renderer_icon.sharedMaterial = mat_iconFalse;
		}
	}

	void Update() {
		// The button is checked every frame, and releasing it cancels the load.
		if (PlayerManager.S.GetPlayer (0).GetRewiredPlayer().GetButton (3) == false) {
			OnLoadEnd (false);
			return;
		}

		// Progress is drawn before time is added. With a duration of 0.2, after 0.1 seconds the
		// bar is half full. The toggle happens on the first frame after currentTime reaches 0.2.
		float timeRatio = currentTime / duration_hack;
		if (timeRatio >= 1f) {
			timeRatio = 1f;
			OnLoadEnd (true);
			return;
		}

		scale_loadBar.x = timeRatio;
		transform_loadBar.localScale = scale_loadBar;

		currentTime += Time.deltaTime;
	}

	public override void Reset() {
		base.Reset ();

		UpdateGraphics (instant: true);
	}

    /// <summary>
    /// Sets the state directly and refreshes the icon with no squash animation. HQ_Room's terminal
    /// resettable calls this.
    /// </summary>
    public void Reset(bool shouldBeOn)
    {
        isOn = shouldBeOn;

        UpdateGraphics(instant: true);
    }
}
