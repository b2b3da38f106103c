/*
 * Scrolls a credits block upward from one wrapper height below its start until it has fully
 * passed, then changes scene. Awake positions the block and disables the component, so nothing
 * moves until Launch. When arriving from the HQ boss scene or with forceAsEnding set, finishing
 * writes the story segment, restart scene and Piku position into the save slot before loading.
 * Arriving from the boss also hides the back button and blocks skipping.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using Pikuniku;

public class Credits : MonoBehaviour {

    public RectTransform rect_creditsBlock;
    public RectTransform rect_wrapper;
    public SceneSO nextScene;
    public SceneSO scene_HQBoss;
    public SceneSO restartScene;

    public bool forceAsEnding;
    private bool comeFromBoss;

    public float speed = 5f;

    public SimpleAudioSource music;

    public GameObject mayor;
    public GameObject thanks;
    public MeshRenderer meshRenderer_background;
    public GameObject go_backButton;

    private Vector2 currentPosition = Vector2.zero;

	// Use this for initialization
	void Awake () {
        // reset the credits position
        currentPosition.x = 0f;
        // The block starts offset downward by the wrapper's full height.
        currentPosition.y = -rect_wrapper.sizeDelta.y;
        rect_creditsBlock.anchoredPosition = currentPosition;

		// Story segment 47 or later shows the mayor and thanks objects; earlier segments show the
		// background instead.
		if(MainStory_Manager.S.CurrentSegment >= 47 )
        {
            mayor.SetActive(true);
            thanks.SetActive(true);
        } else {
            meshRenderer_background.enabled = true;
        }
        comeFromBoss = GameManager.LastRuntimePlayedScene == scene_HQBoss.SceneName;
        go_backButton.SetActive(!comeFromBoss);

        this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        currentPosition.y += Time.deltaTime * speed;
        // Scrolling covers wrapper height plus block height. For example, 600 + 1000 at speed 5
        // takes 320 s.
        if (currentPosition.y >= rect_creditsBlock.sizeDelta.y)
        {
            OnFinish();
        }
        rect_creditsBlock.anchoredPosition = currentPosition;

        if (!comeFromBoss && PlayerManager.S.GetPlayer(0).GetRewiredPlayer().GetButtonDown(37))
        {
            OnFinish();
        }
    }

    public void Launch()
    {
        this.enabled = true;
        music.Play();
    }


    private void OnFinish()
    {
        // Disabling first stops later frames from calling OnFinish again.
        this.enabled = false;
        if (!comeFromBoss && !forceAsEnding)
        {
            TransitionModule.S.SceneTransition_Smooth(nextScene, false, TransitionType.CIRCLE,1.3f);
        }
        else
        {
            // The ending branch overwrites the save slot's segment, last scene and position before
            // reloading with the restart scene.
            MainStory_Manager.S.CurrentSegment = 47;
            GameManager.CurrentSlot.LastScene =  restartScene.SceneName;
            GameManager.CurrentSlot.SetSlotPikuPosition(new Pikuniku.Persistence.Vector2(636.900024f, 642.270020f));
            TransitionModule.S.SceneTransition_Smooth(restartScene, true, TransitionType.CIRCLE,1.3f);
        }
    }
}
