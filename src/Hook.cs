/*
 * Anchor point for a grappling hook. It registers itself in a scene-wide table keyed by its
 * collider's hash code, hands the grappling character one of two spring joints, and animates a
 * selection circle. OnHook counts attached users through HookAdd and HookRemove, which call
 * virtual hooks that subclasses can override. Setting isSelected starts a short grow or shrink of
 * the circle. Update runs that animation and disables the component when neither it nor a
 * subclass's custom update is pending.
 */
using UnityEngine;
using Pikuniku;
using Pikuniku.Rumble;
using Sirenix.OdinInspector;
using Rewired;

public class Hook : MonoBehaviour
{
    #region Var
    public Transform selfT;
    public SpringJoint2D FirstSpringJoint;
    public SpringJoint2D SecondSpringJoint;
    public SFX_Object SFX_CacthingHook;

    /// <summary>
    /// The hash code of this collider is the key stored in hookInScene, so lookups must use the
    /// same collider.
    /// </summary>
    public CircleCollider2D collido;
    [ReadOnly]
    public int OnHook = 0;
    public float pikuRadius = 4.5f;


    public ConstantTransformRotation ctr;
    public MeshRenderer meshRenderer_circle;

    /// <summary>
    /// main_currentTime runs between 0 and main_duration, and their ratio is the animation
    /// progress.
    /// </summary>
    float main_currentTime;
    float main_duration = 0.2f;
    protected bool ShouldUpdate_Main = false;
    /// <summary>
    /// Only read in Update; subclasses set it to receive CustomUpdate calls each frame.
    /// </summary>
    protected bool ShouldUpdate_Custom = false;
    bool shouldShowFeedback = false;
    #endregion


    #region Hook is used or not
    //This is because more than one hook can be affiliate with the same thing;
    public void HookAdd() {
        OnHook++;
        HookOnActivation();
    }

    public void HookRemove() {
        OnHook--;
        HookOnDeactivation();
    }

    
    public virtual void HookOnActivation() {}
    public virtual void HookOnDeactivation() {}

    public virtual void Start() {
        // Both joints start disabled; the grappling side enables whichever one GetBestJoint
        // returns.
        FirstSpringJoint.enabled = false;
        SecondSpringJoint.enabled = false;

        //Add yourself to the list of hook
        LevelSpecific.S.hookInScene.Add(collido.GetHashCode(), this);
    }

    /// <summary>
    /// In NORMAL scenes this always returns the first joint. Otherwise LevelSpecific.S.Piku gets
    /// the first and any other character gets the second, so two characters never share one joint.
    /// </summary>
    public SpringJoint2D GetBestJoint(Piku piku) {
        if (LevelSpecific.S.SceneType == SceneType.NORMAL)
            return FirstSpringJoint;

        if(piku == LevelSpecific.S.Piku)
            return FirstSpringJoint;

        return SecondSpringJoint;
    }
    #endregion


    #region Add/Remove for feedback

    protected virtual void CustomUpdate() {}

    void Update()
    {
        // The component turns itself off to skip per-frame work, and the isSelected setter turns
        // it back on.
        if (!ShouldUpdate_Main && !ShouldUpdate_Custom) {
            enabled = false;
            return;
        }

        if (ShouldUpdate_Custom)
            CustomUpdate();

        if (!ShouldUpdate_Main)
            return;

        float t = main_currentTime / main_duration;

        // Growing: t is clamped at 1 when done. Time advances only after t is read, so each frame
        // scales by the previous frame's progress.
        if (shouldShowFeedback) {
            if (t >= 1) {
                t = 1;
                ShouldUpdate_Main = false;
            }
            else {
                main_currentTime += Time.deltaTime;
            }
        }
        else {
            // Shrinking: at 0 the circle is hidden and its rotation stopped.
            if (t <= 0) {
                t = 0;
                ShouldUpdate_Main = false;
                meshRenderer_circle.enabled = false;
                ctr.enabled = false;
            }
            else {
                main_currentTime -= Time.deltaTime;
            }
        }

        //Scale the feedback circle
        meshRenderer_circle.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one * 1.75f, EasingFunction.EaseOutBack(0, 1, t));
    }

    /// <summary>
    /// Counts how many selectors point at this hook; any value of 0 or below means not selected.
    /// </summary>
    int _isSelected = 0;
    public int isSelected {
        get {
            return _isSelected;
        }

        set {
            _isSelected = value;
            // Negative values clamp to 0. main_currentTime is left as is, so deselecting mid-grow
            // shrinks from the current size.
            if (_isSelected <= 0) {
                _isSelected = 0;
                shouldShowFeedback = false;
                ShouldUpdate_Main = true;
                enabled = true;
            }
            else {
                // The renderer and rotation are switched on before growing, because the shrink
                // branch in Update turns them off.
                ctr.enabled = true;
                meshRenderer_circle.enabled = true;
                shouldShowFeedback = true;
                ShouldUpdate_Main = true;
                enabled = true;
            }
        }
    }
    #endregion
}
