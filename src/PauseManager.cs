/*
 * Pauses the game when the pause input is pressed, unless dialogue, a screen transition or a menu
 * is active. Pausing sets GameManager.isPausing, zeroes the time scale, raises OnGamePaused and
 * loads the pause menu scene additively. Unpause restores GameManager.timeScale, raises the event
 * again and unloads the scene. It clears isPausing only after a fixed update and the end of a
 * frame, so Update cannot pause again during that gap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class PauseManager : MonoBehaviour
{
    public static PauseManager S;
    public InputStruct input_pause;
    public SceneSO scene_SinglePlayerMenu;


    public void Awake()
    {
        S = this;
    }

    public void Update()
    {
        
        if (input_pause.GetButtonDown() && !GameManager.isPausing)
        {
            Pause();
        }
    }


    public void Pause()
    {
        if (GameManager.dialogueIsPlaying)
            return;
        if (TransitionModule.S.isPlaying)
            return;
        if (TransitionModule.S.isClosed)
            return;

        if (GameManager.OpenedMenu > 0)
            return;

        GameManager.isPausing = true;

        Time.timeScale = 0;

        GameManager.OnGamePaused?.Invoke(true);

        SceneManager.LoadSceneAsync(scene_SinglePlayerMenu.SceneName, LoadSceneMode.Additive);
    }

    public void Unpause()
    {
        if (Time.timeScale > 0f)
        {
            //Time scale is already set to something, so it might have been resumed by another script than this one.
            return;
        }

        StartCoroutine(UnpauseCoroutine());
    }



    protected IEnumerator UnpauseCoroutine()
    {
        // try to re-enable the time
        Time.timeScale = GameManager.timeScale;
        GameManager.OnGamePaused?.Invoke(false);


        SceneManager.UnloadSceneAsync(scene_SinglePlayerMenu.SceneName);


        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();


        GameManager.isPausing = false;
    }
}
