/*
 * Overrides the talking start and stop hooks, each just calling the base implementation.
 */
using UnityEngine;

public class ExpressionModule_Worm : ExpressionModule
{
    public override void StartTalking()
    {
        base.StartTalking();
      
    }

    public override void StopTalking()
    {
        base.StopTalking();
    }
}
