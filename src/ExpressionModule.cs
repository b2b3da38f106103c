/*
 * Drives a character's NewFace, covering expression changes, optional body effects through an
 * AutoJuicer, the talking mouth and gaze targets. Act forwards the expression to the face and
 * records the lasting one. ActWithTimer applies a temporary expression and enables the component,
 * so Update counts down and then restores CurrentExpression. The Look and Stop methods accept
 * either a Transform or an NPC, and turn an NPC into a transform to look at before handing it to
 * the face.
 */
using UnityEngine;

public class ExpressionModule : MonoBehaviour
{
    public NewFace face;

    /// <summary>
    /// Holds the lasting expression. Timed expressions leave it untouched so Update can return to
    /// it.
    /// </summary>
    public expressionEnum CurrentExpression;

    /// <summary>
    /// Seconds left on the timed expression, set by ActWithTimer and decremented in Update.
    /// </summary>
    private float expressionDuration;

    [AutoFind(typeof(AutoJuicer), true)]
    public AutoJuicer autoJuicer;

    public virtual void Act(expressionEnum expression, bool isTimed = false, bool withBodyFX = true)
    {
        face.Act(expression, isTimed);
        if (!isTimed)
        {
            CurrentExpression = expression;
        }
        // Body effects need both the flag and an assigned autoJuicer. The face change above
        // happens either way.
        if (!(withBodyFX && autoJuicer))
        {
            return;
        }
        // Surprised, mad, sad, desperate and excited get a short shake, and cute and happy get a
        // small upward scale pulse. Every other expression gets no body effect.
        switch (expression)
        {
            case expressionEnum.surprised:
            case expressionEnum.mad:
            case expressionEnum.sad:
            case expressionEnum.desperate:
            case expressionEnum.excited:
                autoJuicer.Launch_Shake(0.075f, 0.075f, 0.3f, AutoJuicer.EasingTypes.CUBIC_OUT);
                break;
            case expressionEnum.cute:
            case expressionEnum.happy:
                autoJuicer.Launch_Scale(Vector2.up * 0.1f, 0.3f, AutoJuicer.EasingTypes.CUBIC_OUT);
                break;
        }
    }

    public void ActWithTimer(expressionEnum expression, float duration)
    {
        expressionDuration = duration;
        Act(expression, isTimed: true);
        base.enabled = true;
    }

    /// <summary>
    /// Runs only while the component is enabled. With expressionDuration at its default of zero,
    /// the first Update of an enabled component reapplies CurrentExpression and disables it.
    /// </summary>
    public void Update()
    {
        expressionDuration -= Time.deltaTime;
        if (expressionDuration <= 0f)
        {
            Act(CurrentExpression);
            base.enabled = false;
        }
    }

    /// <summary>
    /// Starts the mouth babbling and, when a juicer is assigned, a one-second wiggle. StopTalking
    /// returns the mouth to its passive behaviour but does not touch the juicer.
    /// </summary>
    public virtual void StartTalking()
    {
        if ((bool)face && (bool)face.mouth)
        {
            face.mouth.Babble();
        }
        if ((bool)autoJuicer)
        {
            autoJuicer.Launch_Wiggle(0.2f, 0.2f, 1f, 0.5f, AutoJuicer.EasingTypes.LINEAR);
        }
    }

    public virtual void StopTalking()
    {
        if ((bool)face && (bool)face.mouth)
        {
            face.mouth.ToPassive();
        }
    }

    public Transform LookIntense_TargetTransform => face ? face.LookIntense_TargetTransform : null;

    public Transform LookPassive_TargetTransform => face ? face.LookPassive_TargetTransform : null;

    public void LookIntenselyAt(Transform obj)
    {
        if (face)
        {
            face.LookIntense(obj);
        }
    }

    /// <summary>
    /// Looks first at the other NPC's eyes wrapper, then at its face's selfTransform, and falls
    /// back to its bodyTransform when it has no face.
    /// </summary>
    public void LookIntenselyAt(NPC npc)
    {
        if (!face)
        {
            return;
        }
        if ((bool)npc.Face)
        {
            if ((bool)npc.Face.eyes)
            {
                face.LookIntense(npc.Face.eyes.wrapper);
            }
            else
            {
                face.LookIntense(npc.Face.selfTransform);
            }
        }
        else
        {
            face.LookIntense(npc.bodyTransform);
        }
    }

    public void LookVaguelyAt(Transform obj)
    {
        if (face)
        {
            face.LookPassively(obj);
        }
    }

    public void LookVaguelyAt(NPC npc)
    {
        if (face)
        {
            if ((bool)npc.Face)
            {
                face.LookPassively(npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform);
            }
            else
            {
                face.LookPassively(npc.bodyTransform);
            }
        }
    }

    /// <summary>
    /// StopLookingAt clears the target from whichever slot holds it, intense or passive, so this
    /// behaves the same as LookStopVague(Transform).
    /// </summary>
    public void LookStopIntense(Transform obj)
    {
        if (face)
        {
            face.StopLookingAt(obj);
        }
    }

    public void LookStopIntense(NPC npc)
    {
        if (!face)
        {
            return;
        }
        if ((bool)npc.Face)
        {
            face.StopLookingAt(npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform);
        }
        else
        {
            face.StopLookingAt(npc.bodyTransform);
        }
    }

    public void LookStopVague(Transform obj)
    {
        if (face)
        {
            face.StopLookingAt(obj);
        }
    }

    public void LookStopVague(NPC npc)
    {
        if (!face)
        {
            return;
        }
        if ((bool)npc.Face)
        {
            face.StopLookingAt(npc.Face.eyes ? npc.Face.eyes.wrapper : npc.Face.selfTransform);
        }
        else
        {
            face.StopLookingAt(npc.bodyTransform);
        }
    }

    public void LookStopVague()
    {
        if ((bool)face)
        {
            face.StopLooking_Vague();
        }
    }

    public void LookStopIntense()
    {
        if ((bool)face)
        {
            face.StopLooking_Intense();
        }
    }

    public void StopLookingEntirely()
    {
        if ((bool)face)
        {
            face.StopLookingEntirely();
        }
    }
}
