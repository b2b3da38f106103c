/*
 * When the button fires, walks Piku onto the elevator, locks the camera bounds, plays the start
 * and loop sounds and stops camera follow. It then sends the elevator off at velocity and, two
 * seconds later, swipes to the mine scene. The two LineRenderers act as cables: their first points
 * are pinned at Start, and their second points follow the lower pins every LateUpdate, after
 * movement.
 */
using System.Collections;
using UnityEngine;

public class Lake_MineElevator : MonoBehaviour
{
    public BaseButton button;
    public Rigidbody2D rb;
    public CamBounds camBounds;
    public Collider2D collido;
    public Vector2 velocity = new Vector2(0f, -4f);
    public SceneSO scene_Mine;
    public SFX_Object SFX_OnStart;
    public SFX_Object SFX_Loop;

    [Space]
    public LineRenderer lr_left;
    public LineRenderer lr_right;
    public Transform pinL_UP;
    public Transform pinL_DOWN;
    public Transform pinR_UP;
    public Transform pinR_DOWN;




    private void UpdateLines()
    {
        lr_left.SetPosition(1, pinL_DOWN.position);
        lr_right.SetPosition(1, pinR_DOWN.position);
    }


    private void Start()
    {
        button.Event_ON += OnActivation;
        lr_left.SetPosition(0, pinL_UP.position);
        lr_right.SetPosition(0, pinR_UP.position);
        UpdateLines();
    }


    private void OnActivation(bool obj)
    {
        // The bool from the button is ignored, so any Event_ON starts the sequence.
        enabled = true;
        StartCoroutine(_Launch(LevelSpecific.S.Piku));
    }


    private IEnumerator _Launch(Piku piku)
    {
        piku.WalkTo(collido.bounds.center, direction.none);

        // Nothing else happens until Piku reaches the collider's centre.
        while (!piku.onTarget) {
            yield return null;
        }

        if (camBounds) {
            camBounds.ForScriptOnly = true;
        }

        yield return Yields.WaitForASemiSec;
        GameManager.SoundSystem.PlayW_SFX(SFX_OnStart, rb.position);
        GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Loop, rb.transform);
        LevelSpecific.S.PikuCam.shouldFollow = false;
        rb.velocity = velocity;
        yield return Yields.WaitFor2Secs;
        TransitionModule.S.SceneTransition_Smooth(scene_Mine.SceneName, true, TransitionType.SWIPE_UP, 1.3f);
    }


    private void LateUpdate()
    {
        UpdateLines();
    }
}
