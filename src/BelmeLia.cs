/*
 * Second name under which callers ask for a random puzzle/object ID; same rule as
 * PribezaHelpers.GetRandomID.
 */
public static class BelmeLia
{
    public static int GetRandomID()
    {
        return PribezaHelpers.GetRandomID();
    }
}
