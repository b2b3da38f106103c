/*
 * Rewired action ids by name, for the code that reads them through names rather than numbers.
 * Cancel is the menus' back action (the id UI_MenuPanel reads for its back button); Shoot is the
 * menus' confirm action (the id the prompts read for "yes"/"retry", as Forest_DanceBattleManager).
 */
public static class RewiredConsts
{
    public static class Action
    {
        public const int Shoot = 36;
        public const int Cancel = 37;
    }
}
