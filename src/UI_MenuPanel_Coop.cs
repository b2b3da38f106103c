/*
 * Runs the co-op level select panel: selecting a button shows that level's screenshot, and
 * choosing it starts a smooth transition to its scene. When closePauseMenu is set, it first
 * unpauses and hands both characters back to their custom behavior. Indexes must fall within
 * Levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_MenuPanel_Coop : UI_MenuPanel
{
	[System.Serializable]
	public class Coop_Level
	{
		public SceneSO sceneAsset;
		public Sprite screenshot;
	}

	public Coop_Level[] Levels;

	public Image Screenshot_Image;
	public RectTransform Screenshot_Rect;

	public Piku niku;
	public Transform niku_origin;

	public bool closePauseMenu;

	public void LaunchNiku ()
	{
		niku.BehaviorStart_Wander();
	}

	public void StopNiku ()
	{
		niku.WalkTo(niku_origin, direction.none);
	}

	public void OnButtonSelected (int index)
	{
		Screenshot_Image.sprite = Levels[index].screenshot;
	}

	public void GoToLevel (int index)
	{
		if(closePauseMenu)
		{
			PauseManager.S.Unpause();
			if(LevelSpecific.S)
			{
				if(LevelSpecific.S.Piku)
				{
					LevelSpecific.S.Piku.CustomBehavior();
				}

				if(LevelSpecific.S.Niku)
				{
					LevelSpecific.S.Niku.CustomBehavior();
				}
			}
		}
		canvasGroup.interactable = false;
		Time.timeScale = 1;
		TransitionModule.S.SceneTransition_Smooth(Levels[index].sceneAsset.SceneName, dur: 1.3f);
	}
}
