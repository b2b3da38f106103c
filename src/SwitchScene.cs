/*
 * Starts a smooth scene transition to NextScene when a Piku enters the trigger. If FollowMainStory
 * is set, the slot's main story index must first reach MainStoryIndex. While the transition plays,
 * the component stays enabled and feeds the Piku a half-strength horizontal input toward this
 * object, then disables itself.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class SwitchScene : MonoBehaviour
{
    public SceneSO NextScene;
    public TransitionType TransitionType;
    public CircleCollider2D circleCollider;

    float axisValue;
    Piku targetPiku;

    public bool FollowMainStory;

    [ShowIf("FollowMainStory", true)]
    [MainStorySegment]
    public int MainStoryIndex;

    public void Start()
    {
        this.enabled = false;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;

        // An index below MainStoryIndex blocks the transition; an equal or higher index lets it
        // through.
        if (FollowMainStory && GameManager.CurrentSlot.MainStoryIndex < MainStoryIndex)
            return;

        LaunchTransition(LevelSpecific.S.lastAskedPiku);
    }

    public void Update()
    {
        if (TransitionModule.S.isPlaying)
        {
            targetPiku.axisHorizontal = axisValue;
        }

        else
            this.enabled = false;
    }

    public void LaunchTransition(Piku piku)
    {
        LevelSpecific.S.PikuCam.shouldFollow = false;
        targetPiku = piku;
        // The sign of the x offset gives ±0.5; a trigger at x 10 and a Piku at x 7 give 0.5,
        // walking right.
        axisValue = Mathf.Sign(transform.position.x - targetPiku.bodyRb.position.x) * 0.5f;
        TransitionModule.S.SceneTransition_Smooth(NextScene.SceneName, true, duration: 1.3f, fx: TransitionModule.S.GetTransition(TransitionType));
        this.enabled = true;
    }

    private void OnDrawGizmos()
    {
        if (!circleCollider)
        {
            circleCollider = GetComponent<CircleCollider2D>();
        }

        Color color = Color.red;
        color.a = 0.3f;
        Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, circleCollider.radius);
    }
}
