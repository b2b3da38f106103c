/*
 * Fans an expression out to every MountainVillager_Appendices it lists and records it as current.
 * The timed variant remembers the previous expression and enables Update, which restores that
 * expression once the timer is done and then disables itself.
 */
using UnityEngine;

public class MountainVillager_AppendiceWrapper : MonoBehaviour
{
    public MountainVillager_Appendices[] appendices;
    public expressionEnum CurrentExpression;

    private expressionEnum PastExpression;
    private Timer expressionTimer;
    public void SetExpression(expressionEnum expression, float duration = 1)
    {
        for (int i = 0; i < appendices.Length; i++)
            appendices[i].SetExpression(expression, duration);
        CurrentExpression = expression;
    }
    public void SetExpressionWithTimer(expressionEnum expression, float duration)
    {
        // The previous expression must be captured before SetExpression overwrites
        // CurrentExpression.
        PastExpression = CurrentExpression;
        SetExpression(expression, 1);
        expressionTimer.duration = duration;
        expressionTimer.Start();
        this.enabled = true;
    }
    public void Update()
    {
        // Restores with a one-second transition and switches Update off until the next timed call.
        if (expressionTimer.IsDone())
        {
            SetExpression(PastExpression, 1);
            this.enabled = false;
        }
    }

    /// <summary>
    /// The debug methods are runtime editor buttons. The sad one maps to closed and the normal one
    /// maps to none.
    /// </summary>
    [ExposeInEditor(RuntimeOnly = true)]
    public void DebugSad()
    {
        SetExpression(expressionEnum.closed, 1);
    }
    [ExposeInEditor(RuntimeOnly = true)]
    public void DebugHappy()
    {
        SetExpression(expressionEnum.happy, 1);

    }
    [ExposeInEditor(RuntimeOnly = true)]
    public void DebugMad()
    {
        SetExpression(expressionEnum.mad, 1);

    }
    [ExposeInEditor(RuntimeOnly = true)]
    public void DebugNorm()
    {
        SetExpression(expressionEnum.none, 1);

    }
}
