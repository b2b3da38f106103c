/*
 * Declares an empty SteamScript component and the Steam-named achievement backend. Every override
 * in the backend returns true without reading its arguments.
 */
using UnityEngine;
using Pikuniku.Achievements;

/// <summary>
/// Has no members, so attaching it to an object adds no behaviour.
/// </summary>
public class SteamScript : MonoBehaviour {
}

namespace Pikuniku.Achievements
{
  public class AchievementManagerSteam : AchievementManager
  {
    public AchievementInfo AchievementInfo;
    private bool requestStatsUpdate;

    public override bool Initialise()
    {
      // Unlike the dummy, every method here returns true, including the report methods below.
      return true;
    }

    public override bool InsectsDiscovered(int Count)
    {
      // The count is ignored; the call reports success whatever value is passed.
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
