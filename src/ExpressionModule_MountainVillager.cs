/*
 * ExpressionModule variant that passes each expression to the villager's appendices after the
 * normal face and body handling.
 */
using UnityEngine;

public class ExpressionModule_MountainVillager : ExpressionModule
{
    public MountainVillager_AppendiceWrapper appendices;

    public override void Act(expressionEnum expression, bool isTimed = false, bool withBodyFX = true)
    {
        base.Act(expression, isTimed, withBodyFX);
        appendices.SetExpression(expression, 1f);
    }
}
