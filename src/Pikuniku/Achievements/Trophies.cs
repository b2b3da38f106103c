/*
 * The trophies, in the order of TrophiesManager's tables (the value is the trophy's index there).
 */
namespace Pikuniku.Achievements
{
  public enum Trophies
  {
    WALKING_PIKU,
    HIDDEN_ROCK,
    BASKICK,
    SAM_SLIME,
    RESISTANCE,
    GIANT_ROBOT,
    GIANT_TOAST,
    PIKDUG,
    BEACH,
    WORMS,
    ERNIE,
    ROBOT,
    MR_SUNSHINE,
    PIKU_NIKU_1,
    PIKU_NIKU_2,
    PIKU_NIKU_3,
    PIKU_NIKU_4,
    PIKU_NIKU_5
  }
}
