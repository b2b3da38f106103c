/*
 * Rewired action ids of a game-over prompt's two answers, cast to int: as in the boss prompts that
 * read them by number, the action button (3) confirms a retry and the dialogue button (5) backs out.
 */
public enum RwdAction
{
    confirm = 3,
    cancel = 5
}
