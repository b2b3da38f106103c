/*
 * Rewired action ids of the player's in-game actions, cast to int: Kick is the action button (3),
 * the one Piku reads to kick (InputWorld.Action).
 */
public static class huePlayer
{
    public enum actions
    {
        Kick = 3
    }
}
