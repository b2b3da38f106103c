/*
 * Renders a pair of eye meshes that match the current expression, and animates the shared
 * wrapper's scale for blinking and for appearing and disappearing. Act picks an EyesClass from the
 * Eyes_Object asset, and SwitchEyes applies its mesh and materials to both eyes. Each frame,
 * Update runs the disappear or appear animation first. Blinking runs only when that animation is
 * idle and the eyes are not meant to be hidden. Both animations write CurrentScale into
 * wrapper.localScale, so they share that state.
 */
using UnityEngine;

public class Eyes : MonoBehaviour
{
    public EyesAsset Eyes_Object;

    public Transform wrapper;

    public MeshFilter EyeLeft_Filter;

    public MeshRenderer EyeLeft_Renderer;

    public Transform EyeLeft_Transform;

    public MeshFilter EyeRight_Filter;

    public MeshRenderer EyeRight_Renderer;

    public Transform EyeRight_Transform;

    /// <summary>
    /// Uniform local scale given to the right eye in SwitchEyes. The left eye's scale is not
    /// changed here.
    /// </summary>
    public float Scale = 0.065f;

    public float Space = 0.45f;

    public expressionEnum CurrentExpression;

    public bool CanBlink = true;

    /// <summary>
    /// Counts down the random wait of 0.2 to 5 seconds between blinks.
    /// </summary>
    private Timer BlinkTimer = default(Timer);

    private Vector3 OpenScale = new Vector3(1f, 1f, 1f);

    private Vector3 ClosedScale = new Vector3(1f, 0f, 1f);

    private Vector3 CurrentScale = Vector3.one;

    /// <summary>
    /// True while the wrapper is closing for a blink, false while it reopens.
    /// </summary>
    private bool isBlinking = true;

    private bool isUpdatingDisappearing;

    private bool ShouldDisappear;

    private void Start()
    {
        ResetTimer();
    }

    private void ResetTimer()
    {
        BlinkTimer.duration = Random.Range(0.2f, 5f);
        BlinkTimer.Start(true);
    }

    /// <summary>
    /// Expressions without a case leave the meshes unchanged but are still recorded as
    /// CurrentExpression.
    /// </summary>
    public void Act(expressionEnum expression)
    {
        switch (expression)
        {
            case expressionEnum.none:
                SwitchEyes(Eyes_Object.eyesNone);
                break;
            case expressionEnum.closed:
                SwitchEyes(Eyes_Object.eyesClosed);
                break;
            case expressionEnum.cute:
                SwitchEyes(Eyes_Object.eyesCute);
                break;
            case expressionEnum.excited:
                SwitchEyes(Eyes_Object.eyesExcited);
                break;
            case expressionEnum.happy:
                SwitchEyes(Eyes_Object.eyesHappy);
                break;
            case expressionEnum.mad:
                SwitchEyes(Eyes_Object.eyesMad);
                break;
            case expressionEnum.passive:
                SwitchEyes(Eyes_Object.eyesPassive);
                break;
            case expressionEnum.surprised:
                SwitchEyes(Eyes_Object.eyesSurprised);
                break;
            case expressionEnum.sad:
                SwitchEyes(Eyes_Object.eyesSad);
                break;
            case expressionEnum.desperate:
                SwitchEyes(Eyes_Object.eyesDesperate);
                break;
            case expressionEnum.angry:
                SwitchEyes(Eyes_Object.eyesAngry);
                break;
        }
        CurrentExpression = expression;
    }

    public void SwitchEyes(EyesClass eyeClass)
    {
        EyeRight_Filter.sharedMesh = (EyeLeft_Filter.sharedMesh = eyeClass.Mesh);
        EyeRight_Renderer.sharedMaterials = (EyeLeft_Renderer.sharedMaterials = eyeClass.Material);
        // Symmetric eye sets mirror the right eye by negating its x scale, so one mesh serves both
        // sides.
        if (eyeClass.symmetry)
        {
            EyeRight_Transform.localScale = new Vector3(0f - Scale, Scale, Scale);
        }
        else
        {
            EyeRight_Transform.localScale = Vector3.one * Scale;
        }
    }

    private void Update()
    {
        if (!UpdateDisappearance() && !ShouldDisappear)
        {
            CheckForBlinking();
        }
    }

    public void Disappear()
    {
        isUpdatingDisappearing = true;
        ShouldDisappear = true;
    }

    public void Appear()
    {
        isUpdatingDisappearing = true;
        ShouldDisappear = false;
    }

    /// <summary>
    /// Returns true on every frame the appear or disappear animation is active, which makes Update
    /// skip blinking. The y scale moves at 2 per second, so a full change from 1 to 0 takes half a
    /// second.
    /// </summary>
    private bool UpdateDisappearance()
    {
        if (!isUpdatingDisappearing)
        {
            return false;
        }
        if (ShouldDisappear)
        {
            if (CurrentScale.y > 0f)
            {
                CurrentScale.y = Mathf.MoveTowards(CurrentScale.y, 0f, Time.deltaTime * 2f);
            }
            else
            {
                isUpdatingDisappearing = false;
            }
        }
        else if (CurrentScale.y < 1f)
        {
            CurrentScale.y = Mathf.MoveTowards(CurrentScale.y, 1f, Time.deltaTime * 2f);
        }
        else
        {
            isUpdatingDisappearing = false;
        }
        wrapper.localScale = CurrentScale;
        return true;
    }

    /// <summary>
    /// Snaps the eyes fully open, restarts the blink wait and cancels any blink in progress. When
    /// the new wait ends, CheckForBlinking only starts another wait, so the next blink comes one
    /// wait later.
    /// </summary>
    public void ForceOpen()
    {
        CurrentScale = OpenScale;
        wrapper.localScale = OpenScale;
        BlinkTimer.duration = Random.Range(0.2f, 5f);
        BlinkTimer.Start(true);
        isBlinking = false;
    }

    private void CheckForBlinking()
    {
        if (!CanBlink || !BlinkTimer.IsDone())
        {
            return;
        }
        if (isBlinking)
        {
            // Dividing by 0.05 closes the eye from full scale in 0.05 seconds, and reopening below
            // uses the same rate.
            CurrentScale.y = Mathf.MoveTowards(CurrentScale.y, 0f, Time.deltaTime / 0.05f);
            if (CurrentScale.y <= 0f)
            {
                CurrentScale = ClosedScale;
                isBlinking = false;
            }
            wrapper.localScale = CurrentScale;
        }
        else if (CurrentScale.y < 1f)
        {
            CurrentScale.y = Mathf.MoveTowards(CurrentScale.y, 1f, Time.deltaTime / 0.05f);
            wrapper.localScale = CurrentScale;
        }
        else
        {
            // The eye is fully reopened, so the next blink is scheduled after a new random wait.
            CurrentScale = OpenScale;
            wrapper.localScale = OpenScale;
            BlinkTimer.duration = Random.Range(0.2f, 5f);
            BlinkTimer.Start(true);
            isBlinking = true;
        }
    }
}
