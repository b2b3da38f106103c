/*
 * Implements the GOG-named achievement backend. Every override returns true, whatever its
 * argument, and reads none of the IDs in the AchievementInfo asset.
 */
using UnityEngine;
using Pikuniku.Achievements;

namespace Pikuniku.Achievements
{
  public class AchievementManagerGog : AchievementManager
  {
    public AchievementInfo AchievementInfo;
    private bool requestStatsUpdate;

    public override bool Initialise()
    {
      // Initialisation always reports success.
      return true;
    }

    public override bool InsectsDiscovered(int Count)
    {
      // Count and flag arguments in this and the following methods are ignored, and each call
      // still returns true.
      return true;
    }

    public override bool UpdateTrophies(int Count)
    {
      return true;
    }

    public override bool UpdateCoins(int maxCoins)
    {
      return true;
    }

    public override bool Baskick_Loss(int Count)
    {
      return true;
    }

    public override bool Baskick_Wins(int Count)
    {
      return true;
    }

    public override bool SetDancingMachine(bool isDone)
    {
      return true;
    }

    public override bool Stubborn(bool isDone)
    {
      return true;
    }

    public override bool LaunchedMayorIntoSpace(bool isDone)
    {
      return true;
    }

    public override bool PotteriesBroken(bool isDone)
    {
      return true;
    }

    public override bool FoundArms(bool isDone)
    {
      return true;
    }

    public override bool EscapeToastopia(bool isDone)
    {
      return true;
    }

    public override bool Coop_KickCount(bool isDone)
    {
      return true;
    }

    public override bool Coop_FinishQuickly(bool isDone)
    {
      return true;
    }

    public override bool EmptyPainting(bool isDone)
    {
      return true;
    }
  }
}
