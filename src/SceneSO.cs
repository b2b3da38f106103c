/*
 * An asset that holds a scene name so that a scene can be referenced as an object.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scene_XXXXX", menuName = "Scene Object")]
public class SceneSO : ScriptableObject
{
    public string SceneName;
}
