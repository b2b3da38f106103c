/*
 * The hidden insects, one per zone, in the order of InsectManager's registry.
 */
namespace Pikuniku.Achievements
{
  public enum Insect
  {
    INSECT_HQ,
    INSECT_FOREST,
    INSECT_MINE,
    INSECT_MOUNTAIN,
    INSECT_SWAMP
  }
}
