/*
 * Shares one material instance across all renderers and animates its texture offset to raise or
 * lower the water over a set duration, switching itself off when done.
 */
using UnityEngine;

public class Lake_Boss_WaterLevel : MonoBehaviour
{
    public MeshRenderer[] renderers;
    private Material mat;
    private float currentTime;
    private float currentDuration;
    public float levelTarget = 1f;
    private float levelOnStart;
    public float speed = 10f;
    public Vector2 offset = Vector2.zero;



    private void Start() 
    {
        mat = renderers[0].material;

        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].sharedMaterial = mat;
        }
    }


    private void Update() 
    {
        float t = currentDuration > 0f ? currentTime / currentDuration : 1f;

        if (t >= 1f) {
            t = 1f;
            enabled = false;
        }
        else {
            currentTime += Time.deltaTime;
        }

        // Level is stored as 1 minus offset.y, so level 0.25 gives offset.y 0.75. SetLevel reads
        // the current level back the same way, so a new call continues from where the last one
        // stopped.
        offset.y = 1f - Mathf.Lerp(levelOnStart, levelTarget, t);
        mat.mainTextureOffset = offset;
    }


    public void SetLevel(float value, float duration)
    {
        currentDuration = duration;
        currentTime = 0f;
        levelOnStart = 1f - offset.y;
        levelTarget = value;
        enabled = true;
    }
}
