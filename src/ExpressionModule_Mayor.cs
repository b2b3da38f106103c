/// <summary>
/// Subclasses ExpressionModule without adding or overriding any members.
/// </summary>
public class ExpressionModule_Mayor : ExpressionModule
{
}
