/*
 * What happens after a dialogue row's lines: go on TO another row (stringParam is its ID), CUT the
 * dialogue, or call the scene FUNCTION named by stringParam and end.
 */
public enum DialCallbackEnum
{
    TO,
    CUT,
    FUNCTION
}
