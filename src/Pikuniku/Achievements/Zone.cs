/*
 * The story's zones, keys of AchievementInfo's zone IDs.
 */
namespace Pikuniku.Achievements
{
  public enum Zone
  {
    HQ,
    FOREST,
    MINE,
    MOUNTAIN,
    SWAMP
  }
}
