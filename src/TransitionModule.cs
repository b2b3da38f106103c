/*
 * Screen transitions, reached through TransitionModule.S. Close covers the screen with a TransitionFX,
 * Open uncovers it; SceneTransition_Smooth closes, loads the scene, places the player (from the title
 * screen where the slot saved him, else through the new scene's TeleportAtStart, whose teleport point
 * may choose the opening effect) and opens again. The module outlives scene loads. isPlaying is true
 * while an effect runs, isClosed while the screen stays covered; the transition camera is on whenever
 * either is (SavingLogo shares it).
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionModule : MonoBehaviour
{
    public static TransitionModule S;

    public Camera cam;

    [Header("Effects")]
    public TransitionFX TFX_Circle;
    public TransitionFX TFX_PrettyLittleCircles;
    public TransitionFX TFX_HorizontalDoors;
    public TransitionFX TFX_SwipeUp;
    public TransitionFX TFX_SwipeDown;
    public TransitionFX TFX_SwipeLeft;
    public TransitionFX TFX_SwipeRight;

    public bool isPlaying { get; private set; }
    public bool isClosed { get; private set; }
    public bool isUsingCamera { get; private set; }

    // Set by a frog before its scene transition: the new scene then teleports by its frog points.
    [NonSerialized] public bool teleportedByFrog;

    TransitionFX currentFX;
    Coroutine currentRoutine;

    void Awake()
    {
        if (S != null && S != this)
        {
            Destroy(gameObject);
            return;
        }
        S = this;
        DontDestroyOnLoad(gameObject);
        UpdateCamera();
    }

    void OnDestroy()
    {
        if (S == this)
        {
            S = null;
        }
    }

    public TransitionFX GetTransition(TransitionType type)
    {
        switch (type)
        {
            case TransitionType.PRETTY_LITTLE_CIRCLES:
                return TFX_PrettyLittleCircles;
            case TransitionType.HORIZONTAL_DOORS:
                return TFX_HorizontalDoors;
            case TransitionType.SWIPE_UP:
                return TFX_SwipeUp;
            case TransitionType.SWIPE_DOWN:
                return TFX_SwipeDown;
            case TransitionType.SWIPE_LEFT:
                return TFX_SwipeLeft;
            case TransitionType.SWIPE_RIGHT:
                return TFX_SwipeRight;
            default:
                return TFX_Circle;
        }
    }

    #region Open / Close

    public void Close(float duration = 1f, TransitionFX tfx = null, Action callback = null)
    {
        Play(_Close(duration, tfx, callback));
    }

    public void Open(float duration = 1f, TransitionFX tfx = null, Action callback = null, Action onStart = null)
    {
        Play(_Open(duration, tfx, callback, onStart));
    }

    public IEnumerator _Close(float duration = 1f, TransitionFX tfx = null, Action callback = null)
    {
        isPlaying = true;
        UpdateCamera();
        yield return RunFX(tfx != null ? tfx : TFX_Circle, TransitionFX.TransitionAction.CLOSE, duration);
        isClosed = true;
        isPlaying = false;
        UpdateCamera();
        if (callback != null)
        {
            callback();
        }
    }

    public IEnumerator _Open(float duration = 1f, TransitionFX tfx = null, Action callback = null, Action onStart = null)
    {
        isPlaying = true;
        isClosed = false;
        UpdateCamera();
        if (onStart != null)
        {
            onStart();
        }
        yield return RunFX(tfx != null ? tfx : (currentFX != null ? currentFX : TFX_Circle), TransitionFX.TransitionAction.OPEN, duration);
        isPlaying = false;
        UpdateCamera();
        if (callback != null)
        {
            callback();
        }
    }

    public void InstantClose()
    {
        StopCurrent();
        SetToEnd(currentFX != null ? currentFX : TFX_Circle, TransitionFX.TransitionAction.CLOSE);
        isPlaying = false;
        isClosed = true;
        UpdateCamera();
    }

    public void InstantOpen()
    {
        StopCurrent();
        SetToEnd(currentFX != null ? currentFX : TFX_Circle, TransitionFX.TransitionAction.OPEN);
        isPlaying = false;
        isClosed = false;
        UpdateCamera();
    }

    #endregion

    #region Scene transitions

    public void SceneTransition_Smooth(string sceneName, bool save = true, float duration = 1.3f, TransitionFX fx = null, Action callback = null)
    {
        Play(_SceneTransition(sceneName, save, duration, fx, callback));
    }

    public void SceneTransition_Smooth(string sceneName, float dur)
    {
        SceneTransition_Smooth(sceneName, true, dur);
    }

    public void SceneTransition_Smooth(string sceneName, bool save, TransitionType type, float duration = 1.3f, Action callback = null)
    {
        SceneTransition_Smooth(sceneName, save, duration, GetTransition(type), callback);
    }

    public void SceneTransition_Smooth(SceneSO scene, bool save, TransitionType type, float duration = 1.3f)
    {
        SceneTransition_Smooth(scene.SceneName, save, duration, GetTransition(type));
    }

    // Closes, loads the scene (the old scene's LevelSpecific saves its Save_OnEnd when it goes, unless
    // save is false), lets the new scene start, teleports the player by the slot or the scene left, then opens.
    IEnumerator _SceneTransition(string sceneName, bool save, float duration, TransitionFX fx, Action callback)
    {
        isPlaying = true;
        UpdateCamera();
        if (fx == null)
        {
            fx = TFX_Circle;
        }

        yield return RunFX(fx, TransitionFX.TransitionAction.CLOSE, duration);
        isClosed = true;

        if (!save && LevelSpecific.S != null)
        {
            LevelSpecific.S.Save_OnEnd = null;
        }

        string sceneLeft = SceneManager.GetActiveScene().name;
        AsyncOperation loading = SceneManager.LoadSceneAsync(sceneName);
        if (loading != null)
        {
            yield return loading;
            yield return null;

            // A scene reached from the title screen puts Piku where the slot saved him, if it did.
            bool fromTitle = GameManager.ComingFromTitleScreen;
            GameManager.ComingFromTitleScreen = false;
            TeleportAtStart teleporter = FindObjectOfType<TeleportAtStart>();
            if (fromTitle && GameManager.CurrentSlot.HasPikuPosition && LevelSpecific.S != null && LevelSpecific.S.Piku != null)
            {
                Vector2 saved = GameManager.CurrentSlot.PikuPosition;
                LevelSpecific.S.Piku.Teleport(saved);
                LevelSpecific.S.PikuCam.InstantMove(saved, true);
            }
            else if (teleporter != null)
            {
                TransitionFX teleportFX = teleporter.Teleport(sceneLeft, teleportedByFrog);
                if (teleportFX != null)
                {
                    fx = teleportFX;
                }
            }
        }

        teleportedByFrog = false;
        isClosed = false;
        yield return RunFX(fx, TransitionFX.TransitionAction.OPEN, duration);
        isPlaying = false;
        UpdateCamera();
        if (callback != null)
        {
            callback();
        }
    }

    #endregion

    void Play(IEnumerator routine)
    {
        StopCurrent();
        currentRoutine = StartCoroutine(routine);
    }

    void StopCurrent()
    {
        if (currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
            currentRoutine = null;
        }
    }

    // Runs the effect until it reports done (an effect that is switched off can't run and ends at once);
    // without an effect the screen change just takes the duration.
    IEnumerator RunFX(TransitionFX fx, TransitionFX.TransitionAction action, float duration)
    {
        if (fx == null)
        {
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                yield return null;
            }
            yield break;
        }

        StartFX(fx, action, Mathf.Max(duration, 0.0001f));
        while (!fx.isDone && fx.isActiveAndEnabled)
        {
            yield return null;
        }
    }

    // Starts the effect with its time already at the end, so its next update shows the final state.
    void SetToEnd(TransitionFX fx, TransitionFX.TransitionAction action)
    {
        if (fx == null)
        {
            return;
        }
        StartFX(fx, action, 1f);
        fx.CurrentTime = fx.CurrentDuration;
    }

    void StartFX(TransitionFX fx, TransitionFX.TransitionAction action, float duration)
    {
        currentFX = fx;
        if (action == TransitionFX.TransitionAction.CLOSE)
        {
            fx.Close(duration, null);
        }
        else
        {
            fx.Open(duration, null);
        }
    }

    void UpdateCamera()
    {
        isUsingCamera = isPlaying || isClosed;
        if (cam != null)
        {
            cam.enabled = isUsingCamera || (SavingLogo.S != null && SavingLogo.S.isUsingCamera);
        }
    }
}
