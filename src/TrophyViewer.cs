/*
 * Runs the trophy viewing screen. It reads each trophy's saved state and fills the scrolling bar's
 * cells. It then slides a world camera and a UI panel in, and lets the player tilt, cycle through
 * and wiggle the shown trophy until the back input is pressed. The public _Launch coroutine owns
 * the whole sequence: UpdateViewer runs once per frame inside its loop, and SetupTrophy swaps the
 * mesh, materials, base and placement for an index. Game music is muted while the viewer is open
 * and restored afterwards, and the game is saved on exit only if some trophy's state changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pikuniku;
using Pikuniku.Persistence;
public class TrophyViewer : MonoBehaviour
{
	/// <summary>
	/// Index into trophiesList.trophies of the trophy on display; UpdateViewer moves it only onto
	/// trophies whose state is not None.
	/// </summary>
	public int currentIndex = 0;
	public Trophy_List trophiesList;

	[Space]
	public Camera worldCamera;
	public Camera UICamera;
	
	public RectTransform rectWrapper;
	public Canvas canvas;

	public Transform wrapper;
	public Transform rotator;

	[Space]
	public MeshFilter meshFilter;

	public MeshRenderer meshRenderer;
	public AutoJuicer autoJuicer;

	[Space]
	public MeshRenderer meshRenderer_Base;
	public MeshFilter meshFilter_Base;
	public Mesh mesh_baseSmall;
	public Mesh mesh_baseLarge;

	/// <summary>
	/// Combined bounds of the trophy and its base, refreshed each viewer frame and used only by the
	/// selection gizmo.
	/// </summary>
	private Bounds currentbounds;

	/// <summary>
	/// Maximum tilt in degrees: x is scaled by one input axis and y, negated, by another; z is not
	/// used.
	/// </summary>
	public Vector3 maxAngle = Vector3.zero;
	/// <summary>
	/// Slerp rate for the rotator, multiplied by unscaled delta time so tilting follows input
	/// whatever the time scale.
	/// </summary>
	public float speed = 5;

	[Space]
	public Vector3 pos_smallBase = new Vector3(0,-2,0);
	public Vector3 pos_largeBase = new Vector3(0,0,0);

	public TrophyViewer_ScrollingBar UI_scrollingBar;

	public InputStruct input_nextModel;
	public InputStruct input_previousModel;
	public InputStruct input_back;
	public InputStruct input_rotation;
	public InputStruct input_wiggle;
	
	[Space] 
	public staticDialSO dialogueSheet;
	public AutoText_UI text_trophyName;

	public SimpleAudioSource music;
	public SFX_Object SFX_OnSelect;

	[HideInInspector]
	public bool hasFoundAtLeastOneTrophy = false;

	[Space]
	public bool UsePlayerPrefs = true;
	/// <summary>
	/// Handed to SlotManager.S.Save when the viewer closes after a trophy state changed.
	/// </summary>
	public SavingParameters saveParameters =new SavingParameters(
		true,
		true,
		false,
		false,
		false,
		false,
		false,
		false);
	
	/// <summary>
	/// Start fills the cells before the states are refreshed, so the cells show the states as they
	/// were before GetState; _Launch refreshes first and then fills the cells.
	/// </summary>
	void Start()
	{
		SetupCells();
		
		if(UsePlayerPrefs)
		{
			for (int i = 0; i < trophiesList.trophies.Length; i++)
			{
				trophiesList.trophies[i].GetState();
			}
		}

		// Stops at the first trophy whose state is not None.
		for (int i = 0; i < trophiesList.trophies.Length; i++)
		{
			if (trophiesList.trophies[i].state == TrophyState.None)
				continue;
			else
			{
				hasFoundAtLeastOneTrophy = true;
				break;
			}
		}
	}

    public IEnumerator _Launch()
    {
	    if(UsePlayerPrefs)
	    {
		    for (int i = 0; i < trophiesList.trophies.Length; i++)
		    {
			    trophiesList.trophies[i].GetState();
		    }
	    }
	    
	    SetupCells();
	    
	    // The desired volumes are captured before muting so they can be restored with 0.75 s fades
	    // on exit.
	    float previousMusicVolume = GameManager.SoundSystem.MixerMUSIC_DesiredVolume;
	    float previousMusicWorldVolume = GameManager.SoundSystem.MixerMUSIC_WORLD_DesiredVolume;

	    GameManager.SoundSystem.SetMusic_WorldVolume(0f, 0.25f);
	    GameManager.SoundSystem.SetMusicVolume(0f, 0.25f);
	    
	    music.Play(0.75f);

	    // The first trophy whose state is not None becomes the starting index; if every trophy is
	    // None it stays 0.
	    int bestIndex = 0;
	    for (int i = 0; i < trophiesList.trophies.Length; i++)
	    {
		    if (trophiesList.trophies[i].state == TrophyState.None)
			    continue;
		    else
		    {
			    bestIndex = i;
			    break;
		    }
	    }
	    
	    currentIndex = bestIndex;
	    // Passing -1 as shakeOrientation turns the opening rotation kick the other way.
	    SetupTrophy(currentIndex,-1);

	    // The panel starts one full width to the right of its resting position and eases to zero.
	    Vector2 rectPosOnStart = Vector2.right * rectWrapper.sizeDelta.x;
	    rectWrapper.anchoredPosition = rectPosOnStart;
	    
	    //Animation starts
	    Rect worldCamRect = new Rect(1,0,1,1);
	    worldCamera.rect = worldCamRect;
	    worldCamera.enabled = true;
	    UICamera.enabled = true;
	    canvas.enabled = true;
	    
	    // Both slides take 0.25 s of unscaled time with EaseOutQuad; at i = 0.125 the raw progress
	    // is 0.5 before easing.
	    for (float i = 0; i < 0.25f; i+= Time.unscaledDeltaTime)
	    {
		    worldCamRect.x = Mathf.Lerp(1, 0, EasingFunction.EaseOutQuad(0, 1, i / 0.25f));
		    worldCamera.rect = worldCamRect;

		    rectWrapper.anchoredPosition = Vector2.Lerp(rectPosOnStart, Vector2.zero, EasingFunction.EaseOutQuad(0, 1, i / 0.25f));
		    
		    yield return null;
	    }

	    // The loop can end short of 0.25, so the final values are snapped exactly.
	    worldCamRect.x = 0;
	    worldCamera.rect = worldCamRect;
	    rectWrapper.anchoredPosition = Vector2.zero;
	    
	    //Animation ends.
	    
	    bool isDone = false;
	    // Calls UpdateViewer once per frame and ends on the frame the back button goes down.
	    while (!isDone)
	    {
		    UpdateViewer();
		    
		    if(input_back.GetButtonDown())
		    {
			    isDone = true;
		    }
		    
		    yield return null;
	    }
	    
	    bool shouldSave = false;
	    // hasChangedState is cleared on every trophy whether or not a save follows, so the next
	    // visit starts with no pending change.
	    for (int i = 0; i < trophiesList.trophies.Length; i++)
	    {
		    if(trophiesList.trophies[i].hasChangedState)
				shouldSave = true;
		    
		    trophiesList.trophies[i].hasChangedState = false;
	    }

	    if (shouldSave)
	    {
		    SlotManager.S.Save(saveParameters);
	    }

	    music.Stop(0.25f);
	    GameManager.SoundSystem.SetMusic_WorldVolume(previousMusicWorldVolume, 0.75f);
	    GameManager.SoundSystem.SetMusicVolume(previousMusicVolume, 0.75f);

	    // The start offset is recomputed from the panel's current width.
	    rectPosOnStart = Vector2.right * rectWrapper.sizeDelta.x;
	    for (float i = 0; i < 0.25f; i+= Time.unscaledDeltaTime)
	    {
		    // The camera travels to x = 1.1 while leaving and is snapped to 1 afterwards.
		    worldCamRect.x = Mathf.Lerp(0, 1.1f, EasingFunction.EaseOutQuad(0, 1, i / 0.25f));
		    worldCamera.rect = worldCamRect;

		    rectWrapper.anchoredPosition = Vector2.Lerp(Vector2.zero, rectPosOnStart, EasingFunction.EaseOutQuad(0, 1, i / 0.25f));
		    
		    yield return null;
	    }
	    
	    worldCamRect.x = 1;
	    worldCamera.rect = worldCamRect;
	    rectWrapper.anchoredPosition = Vector2.zero;
	    
	    canvas.enabled = false;
	    worldCamera.enabled = false;
	    UICamera.enabled = false;

    }


    #region CORE
    /// <summary>
    /// One viewer frame. It tilts the trophy from two input axes, cycles to the previous or next
    /// trophy while skipping None and wrapping at both ends, and wiggles on demand. It then
    /// refreshes the bounds used by the gizmo.
    /// </summary>
    private void UpdateViewer()
    {

	    // Reads two axes by id from player 0's Rewired player; with both axes at 0 the target is
	    // the identity, so the trophy eases back upright.
	    Quaternion rotationTarget =  Quaternion.Euler(maxAngle.x * PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(35), -maxAngle.y * PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetAxis(34), 0);
	    rotator.localRotation = Quaternion.Slerp(rotator.localRotation, rotationTarget, Time.unscaledDeltaTime * speed);

	    if (input_previousModel.GetButtonDown())
	    {
		    bool isSelectable = false;
		    
		    // Steps back one index at a time, wrapping from 0 to the last index and passing over
		    // trophies whose state is None; with 5 trophies and index 0, the first step lands on
		    // 4.
		    while (!isSelectable)
		    {
			    currentIndex--;

			    if (currentIndex < 0)
			    {
				    currentIndex = trophiesList.trophies.Length - 1;
			    }
			    
			    isSelectable = trophiesList.trophies[currentIndex].state != TrophyState.None;
		    }
		    
		    // Previous passes -1 while next uses the default 1, so the rotation kick follows the
		    // direction of navigation.
		    SetupTrophy(currentIndex,-1);
		    GameManager.SoundSystem.PlayUI_SFX(SFX_OnSelect, 1f);
	    } 
	    else if (input_nextModel.GetButtonDown())
	    {
		    bool isSelectable = false;
		    
		    while (!isSelectable)
		    {
			    
			    currentIndex++;

			    // Wraps from the last index back to 0.
			    if (currentIndex >= trophiesList.trophies.Length)
			    {
				    currentIndex = 0;
			    }
			    
			    isSelectable = trophiesList.trophies[currentIndex].state != TrophyState.None;
		    }
		    
		    SetupTrophy(currentIndex);
		    GameManager.SoundSystem.PlayUI_SFX(SFX_OnSelect, 1f);
	    }

	    if (input_wiggle.GetButtonDown())
	    {
		    autoJuicer.Launch_Wiggle(0.1f,0.1f,1f,0.4f,AutoJuicer.EasingTypes.LINEAR);
	    }

	    // Encapsulate grows the trophy's box so that it also contains the base.
	    currentbounds = meshRenderer.bounds;
	    currentbounds.Encapsulate(meshRenderer_Base.bounds);
    }

    /// <summary>
    /// Applies the trophy at index. It sets the mesh and materials, picks the base by useLargeBase,
    /// places the wrapper at base position plus offset and scales the rotator uniformly. It then
    /// marks the trophy seen, scrolls the bar, plays a 25-degree kick around forward times
    /// shakeOrientation plus a wiggle, and shows the name by asset ID.
    /// </summary>
    private void SetupTrophy(int index, int shakeOrientation = 1)
    {
	
	    meshFilter.sharedMesh = trophiesList.trophies[index].asset.mesh;
	    meshRenderer.sharedMaterials = trophiesList.trophies[index].asset.materials;

	    meshFilter_Base.sharedMesh =
			    trophiesList.trophies[index].asset.useLargeBase ? mesh_baseLarge : mesh_baseSmall;
	    
	    // The same position is written to autoJuicer.ref_startPosition, so the two stay equal.
	    wrapper.localPosition = autoJuicer.ref_startPosition =
			    (trophiesList.trophies[index].asset.useLargeBase ? pos_largeBase : pos_smallBase) +
			    trophiesList.trophies[index].asset.offset;

	    rotator.localScale = Vector3.one * trophiesList.trophies[index].asset.scale;

	    // Indexes with currentIndex rather than index; every call in this class passes
	    // currentIndex, so both are the same.
	    trophiesList.trophies[currentIndex].SeeTrophy();
	    UI_scrollingBar.ScrollToCell(currentIndex);
	    
	    autoJuicer.Launch_Rotation( Vector3.forward * 25f * shakeOrientation, 0.75f, AutoJuicer.EasingTypes.ELASTIC_OUT);
	    autoJuicer.Launch_Wiggle(0.1f, 0.1f, 1, 0.4f, AutoJuicer.EasingTypes.LINEAR);

	    text_trophyName.SetTextID(trophiesList.trophies[currentIndex].asset.ID);
    }

    /// <summary>
    /// Overload that takes a Trophy directly and sets only the mesh, materials, base, position and
    /// scale: it does not mark the trophy seen, scroll, animate or change the text.
    /// </summary>
    private void SetupTrophy(Trophy trophy)
    {
	
	    meshFilter.sharedMesh = trophy.mesh;
	    meshRenderer.sharedMaterials = trophy.materials;

	    meshFilter_Base.sharedMesh = trophy.useLargeBase ? mesh_baseLarge : mesh_baseSmall;
	    
	    wrapper.localPosition = autoJuicer.ref_startPosition = (trophy.useLargeBase ? pos_largeBase : pos_smallBase) + trophy.offset;

	    rotator.localScale = Vector3.one * trophy.scale;
    }

    #endregion

    #region UTILITIES

    /// <summary>
    /// Draws currentbounds in red when the object is selected in the editor; the bounds change only
    /// while UpdateViewer runs.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
	    Gizmos.color = Color.red;
	    Gizmos.DrawWireCube(currentbounds.center, currentbounds.size);
    }

    #endregion
    /// <summary>
    /// Cells beyond the trophy count are hidden, and the others get their index and the trophy's
    /// current state; with 12 cells and 10 trophies, cells 10 and 11 are hidden.
    /// </summary>
    private void SetupCells()
    {
	    for (int i = 0; i < UI_scrollingBar.cells.Length; i++)
	    {
		    if (i >= trophiesList.trophies.Length)
		    {
			    UI_scrollingBar.cells[i].gameObject.SetActive(false);
		    }
		    else
		    {
			    UI_scrollingBar.cells[i].gameObject.SetActive(true);
			    UI_scrollingBar.cells[i].Setup(i, trophiesList.trophies[i].state);
		    }
	    }
    }
}
