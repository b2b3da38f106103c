/*
 * The in-game actions, valued by their Rewired action id (the ids the game reads directly, e.g.
 * GetAxis(0), GetButtonDown(1)).
 */
public enum InputWorld
{
    Horizontal = 0,
    Jump = 1,
    Switch_Jump = 2,
    Action = 3,
    Roll = 4,
    Dialogue = 5,
    Vertical = 33
}
