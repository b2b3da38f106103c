/*
 * Holds the platform ID strings for stats and achievements in an asset, along with dictionaries
 * that map enums to IDs. Defines the abstract manager that each store backend implements and a
 * dummy backend that records nothing. Each manager stores itself in the static S during Awake, so
 * whichever instance woke last is the one reached through S.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Achievements
{
  #region Achievements List

  /// <summary>
  /// Each empty subclass closes SerializableDictionary over one key enum, giving a concrete type
  /// that can be marked Serializable and edited on the asset.
  /// </summary>
  [System.Serializable]
  public class ZoneDictionary : SerializableDictionary<Zone, string>
  {

  }

  [System.Serializable]
  public class ZoneCoopDictionary : SerializableDictionary<ZoneCoop, string>
  {

  }

  [System.Serializable]
  public class InsectsDictionary : SerializableDictionary<Insect, string>{

  }

  [System.Serializable]
  public class HatDictionary : SerializableDictionary<Hat, string>{

  }

  [System.Serializable]
  public class PostcardDictionary : SerializableDictionary<Postcard, string>{

  }

  [System.Serializable]
  public class TrophiesDictionary : SerializableDictionary<Trophies, string>{

  }

  #endregion

  [System.Serializable]
  [CreateAssetMenu(menuName = "Pikuniku/Achievement Info")]
  public class AchievementInfo : ScriptableObject
  {
    /// <summary>
    /// Maps each Trophies value to its platform ID string.
    /// </summary>
    public TrophiesDictionary Trophies;

    [Header("Stats IDs")]
    public string CoinsStatID;
    public string ID_Cresus;
    public string ID_TrophiesFound;
    public string ID_InsectsFound;

    [Header("Achievements IDs")]
    public string ACH_BaskickWins;
    public string ACH_BaskickLoss;
    public string ACH_DancingMachine;
    public string ACH_AimForStars;
    public string ACH_ClumsyBoy;
    public string ACH_HoldHand;
    public string ACH_Toasted;
    public string ACH_Coop_Kick;
    public string ACH_Coop_Chrono;
    public string ACH_EmptyPainting;
    public string ACH_Stubborn;
  }

  public abstract class AchievementManager : MonoBehaviour
  {
    /// <summary>
    /// Every Awake overwrites this, so with several managers alive, the last one to wake is kept.
    /// </summary>
    public static AchievementManager S;

    private void Awake() { S = this; }

    /// <summary>
    /// Every method returns a bool that reports the backend's result.
    /// </summary>
    public abstract bool Initialise();
    public abstract bool UpdateTrophies(int Count);
    public abstract bool InsectsDiscovered(int Count);

    /// <summary>
    /// Takes the highest coin total rather than an increment.
    /// </summary>
    public abstract bool UpdateCoins(int maxCoins);

    /// <summary>
    /// Each of these flag methods reports one achievement as done or not done.
    /// </summary>
    public abstract bool SetDancingMachine(bool isDone = true);
    public abstract bool LaunchedMayorIntoSpace(bool isDone);
    public abstract bool PotteriesBroken(bool isDone);
    public abstract bool FoundArms(bool isDone = true);
    public abstract bool EscapeToastopia(bool isDone = true);
    public abstract bool Coop_KickCount(bool isDone);
    public abstract bool Coop_FinishQuickly(bool isDone);

    /// <summary>
    /// These take running counts rather than flags.
    /// </summary>
    public abstract bool Baskick_Wins(int Count);
    public abstract bool Baskick_Loss(int Count);

    public abstract bool EmptyPainting(bool isDone);
    public abstract bool Stubborn(bool isDone = true);
  }

  public class AchievementManagerDummy : AchievementManager
  {
    public override bool Initialise()
    {
      // Only Initialise reports success here; every report method below returns false and records
      // nothing.
      return true;
    }

    public override bool Stubborn(bool isDone)
    {
      return false;
    }

    public override bool UpdateTrophies(int Count)
    {
      return false;
    }

    public override bool InsectsDiscovered(int Count)
    {
      return false;
    }

    public override bool UpdateCoins(int maxCoins)
    {
      return false;
    }

    public override bool Baskick_Loss(int Count)
    {
      return false;
    }

    public override bool SetDancingMachine(bool isDone)
    {
      return false;
    }

    public override bool LaunchedMayorIntoSpace(bool isDone)
    {
      return false;
    }

    public override bool PotteriesBroken(bool isDone)
    {
      return false;
    }

    public override bool FoundArms(bool isDone)
    {
      return false;
    }

    public override bool EscapeToastopia(bool isDone)
    {
      return false;
    }

    public override bool Coop_KickCount(bool isDone)
    {
      return false;
    }

    public override bool Coop_FinishQuickly(bool isDone)
    {
      return false;
    }

    public override bool Baskick_Wins(int Count)
    {
      return false;
    }

    public override bool EmptyPainting(bool isDone)
    {
      return false;
    }
  }
}
