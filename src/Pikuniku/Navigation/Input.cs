/*
 * Input helpers for NPCs driven by the navigation AI.
 */
namespace Pikuniku.Navigation
{
    public static class Input
    {
        public static void Reset(NPC npc)
        {
            npc.ResetInputs();
        }
    }
}
