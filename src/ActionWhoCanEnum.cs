/*
 * Who may trigger an ActionModule: Piku and the NPCs, or NPCs only (the player's detector skips it).
 */
public enum ActionWhoCanEnum
{
    PikuAndNpc,
    NPCOnly
}
