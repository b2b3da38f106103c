/*
 * Asset describing one trophy's display, meaning its prefab, mesh, materials, offset and scale,
 * and linking it through achievementID to its TrophiesManager entry.
 */
using Pikuniku.Achievements;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Trophy_", menuName = "Trophy")]
public class Trophy : ScriptableObject
{
    public string ID;
    public GameObject prefab;
    public Mesh mesh;
    public Material[] materials;
    public Material[] UNLIT_materials;
    public Vector3 offset = Vector2.zero;
    public float scale = 1f;
    public bool useLargeBase = false;

    [Space] public Trophies achievementID;
    
    
    /// <summary>
    /// Hands this asset to TrophiesManager, creating the manager first if needed.
    /// </summary>
    public void OnTrophyCatch()
    {
        TrophiesManager.S.CatchTrophy(this);
    }
}
