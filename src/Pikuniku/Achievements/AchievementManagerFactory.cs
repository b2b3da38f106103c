/*
 * Picks an achievement backend on Awake, initialises it and parents it under this object.
 */
using UnityEngine;

namespace Pikuniku.Achievements
{
  public class AchievementManagerFactory : MonoBehaviour
  {
    [Header("Prefabs")]
    public AchievementManager PrefabDummy;
    public AchievementManager PrefabWin_S;
    public AchievementManager PrefabWin_G;
    
    [Space]
    [ReadOnly]
    public AchievementManager AchievementManager;
    
    private void Awake()
    {
      // A manager already assigned is used as it is; the dummy prefab is created only when the
      // field is empty.
      if (!AchievementManager)
      {
        AchievementManager = Instantiate(PrefabDummy);
      }

      this.AchievementManager.Initialise();
  		AchievementManager.transform.parent = this.transform;
    }
  }
}
