/*
 * Controls a mouth drawn by SMR, whose blend shape 0 weight is 100 when closed and 0 when open,
 * with mesh and materials taken from a MouthSO for each expression. Act looks up the MouthClass,
 * and SwitchMouth applies it and adopts its behaviour as PassiveBehavior. Open, Close, Babble and
 * ToPassive set Behavior and either jump the weight at once or enable the component so Update
 * moves it at 900 units per second. Update turns itself off when an open or close finishes, but
 * babbling keeps it running.
 */
using UnityEngine;

public class NewMouth : MonoBehaviour
{
    public enum MouthBehavior
    {
        OPEN = 0,
        CLOSE = 1,
        BABBLE = 2,
    }

    public MouthSO MouthObject;

    public expressionEnum CurrentExpression;

    public SkinnedMeshRenderer SMR;
    public Transform wrapper;

    public MouthBehavior Behavior = MouthBehavior.CLOSE;

    public Vector2 Scale = new Vector2(0.4f, 0.26f);

    /// <summary>
    /// Direction of the next babble half-swing: true moves toward open, false toward closed.
    /// </summary>
    private bool ShouldBeOpen = true;

    private float MouthValue = 100f;

    /// <summary>
    /// Behaviour the current mouth asset asks for, which ToPassive returns to after talking.
    /// </summary>
    public MouthBehavior PassiveBehavior = MouthBehavior.CLOSE;

    public void SetBehavior(MouthBehavior behavior, bool instant = false)
    {
        // A request that matches the current Behavior does nothing, even with instant set.
        if (behavior == Behavior)
        {
            return;
        }
        switch (behavior)
        {
            case MouthBehavior.CLOSE:
                Close(instant);
                break;
            case MouthBehavior.OPEN:
                Open(instant);
                break;
            case MouthBehavior.BABBLE:
                // Babble has no instant form, so the instant flag is dropped here.
                Babble();
                break;
        }
    }

    public void Open(bool instant = false)
    {
        Behavior = MouthBehavior.OPEN;
        if (instant)
        {
            MouthValue = 0f;
            SMR.SetBlendShapeWeight(0, MouthValue);
        }
        else
        {
            base.enabled = true;
        }
    }

    public void ToPassive(bool instant = false)
    {
        Behavior = PassiveBehavior;
        if (instant)
        {
            if (Behavior == MouthBehavior.CLOSE)
            {
                MouthValue = 100f;
            }
            else
            {
                MouthValue = 0f;
            }
            SMR.SetBlendShapeWeight(0, MouthValue);
        }
        else
        {
            base.enabled = true;
        }
    }

    public void Close(bool instant = false)
    {
        Behavior = MouthBehavior.CLOSE;
        if (instant)
        {
            MouthValue = 100f;
            SMR.SetBlendShapeWeight(0, MouthValue);
        }
        else
        {
            base.enabled = true;
        }
    }

    public void Babble()
    {
        Behavior = MouthBehavior.BABBLE;
        base.enabled = true;
    }

    private void Update()
    {
        if (Behavior == MouthBehavior.CLOSE)
        {
            // At 900 units per second, a full move from 0 to 100 takes about 0.11 seconds.
            MouthValue = Mathf.MoveTowards(MouthValue, 100f, Time.deltaTime * 900f);
            SMR.SetBlendShapeWeight(0, MouthValue);
            if (MouthValue == 100f)
            {
                base.enabled = false;
            }
        }
        else if (Behavior == MouthBehavior.OPEN)
        {
            MouthValue = Mathf.MoveTowards(MouthValue, 0f, Time.deltaTime * 900f);
            SMR.SetBlendShapeWeight(0, MouthValue);
            if (MouthValue == 0f)
            {
                base.enabled = false;
            }
        }
        else if (Behavior == MouthBehavior.BABBLE)
        {
            // Babbling never reaches a stop condition, so the component stays enabled until
            // another behaviour is set.
            if (ShouldBeOpen)
            {
                MouthValue = Mathf.MoveTowards(MouthValue, 0f, Time.deltaTime * 900f);
                if (MouthValue == 0f)
                {
                    ShouldBeOpen = false;
                }
            }
            else
            {
                MouthValue = Mathf.MoveTowards(MouthValue, 100f, Time.deltaTime * 900f);
                if (MouthValue == 100f)
                {
                    ShouldBeOpen = true;
                }
            }
            SMR.SetBlendShapeWeight(0, MouthValue);
        }
    }

    public void Act(expressionEnum expression)
    {
        SwitchMouth(MouthObject.GetClass(expression));
        CurrentExpression = expression;
    }

    public void SwitchMouth(MouthClass mouth)
    {
        SMR.sharedMesh = mouth.mesh;
        SMR.sharedMaterials = mouth.materials;
        if (mouth.FlipY)
        {
            wrapper.localEulerAngles = Vector3.forward * 180f;
        }
        else
        {
            wrapper.localEulerAngles = Vector3.zero;
        }
        PassiveBehavior = mouth.Behavior;
        // While the mouth is babbling, the new PassiveBehavior is only stored, and it takes effect
        // on the next ToPassive.
        if (Behavior != MouthBehavior.BABBLE)
        {
            SetBehavior(PassiveBehavior);
        }
    }
}
