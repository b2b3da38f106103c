/*
 * The hats that the game's scripts give, keys of AchievementInfo's hat IDs.
 */
namespace Pikuniku.Achievements
{
  public enum Hat
  {
    ARMS,
    FLOWER,
    WATER,
    SUNGLASSES,
    XRAY_GLASSES
  }
}
