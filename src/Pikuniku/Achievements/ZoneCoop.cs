/*
 * The two-player levels, keys of AchievementInfo's co-op zone IDs.
 */
namespace Pikuniku.Achievements
{
  public enum ZoneCoop
  {
    BASKICK,
    BOAT,
    LOOPING,
    RHYTHM_GAME
  }
}
