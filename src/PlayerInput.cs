/*
 * Rewired action ids of the menu inputs read by id.
 */
public static class PlayerInput
{
    public enum Inputs
    {
        Sorting = 36
    }
}
