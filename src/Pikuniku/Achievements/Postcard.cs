/*
 * The postcards, one per zone, keys of AchievementInfo's postcard IDs.
 */
namespace Pikuniku.Achievements
{
  public enum Postcard
  {
    HQ,
    FOREST,
    MINE,
    MOUNTAIN,
    SWAMP
  }
}
