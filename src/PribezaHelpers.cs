/*
 * General helpers: unique IDs, scene-wide searches including inactive objects, renderer set-up,
 * layer-mask tests, shuffling and facing tests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public static class PribezaHelpers
{
    // How a debug link between two objects is drawn in the editor.
    public enum LineTypeEnum
    {
        Simple,
        Dashed,
        Arrow
    }

    // A random non-negative ID (callers treat a negative ID as "not assigned yet").
    public static int GetRandomID()
    {
        return Random.Range(0, int.MaxValue);
    }

    // Every component of type T in the loaded scenes, inactive ones included.
    public static List<T> FindObjectsOfTypeAll<T>() where T : Component
    {
        HashSet<GameObject> roots = new HashSet<GameObject>();
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            roots.Add(root);
        }
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            roots.Add(t.root.gameObject);
        }

        List<T> result = new List<T>();
        foreach (GameObject root in roots)
        {
            foreach (T item in root.GetComponentsInChildren<T>(true))
            {
                if (!result.Contains(item))
                {
                    result.Add(item);
                }
            }
        }
        return result;
    }

    // Plain drawing set-up for a generated renderer: no shadows, light probes or motion vectors.
    public static void NormalizeRenderer(Renderer renderer)
    {
        if (renderer == null)
        {
            return;
        }
        renderer.shadowCastingMode = ShadowCastingMode.Off;
        renderer.receiveShadows = false;
        renderer.lightProbeUsage = LightProbeUsage.Off;
        renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
    }

    // Whether the layer index is part of the mask.
    public static bool IsInLayerMask(int layer, LayerMask mask)
    {
        if (layer < 0 || layer > 31)
        {
            return false;
        }
        return (mask.value & (1 << layer)) != 0;
    }

    // Fisher-Yates shuffle in place.
    public static void Shuffle<T>(T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = array[i];
            array[i] = array[j];
            array[j] = temp;
        }
    }

    // Whether targetX lies on the side of selfX that the facing direction (1 right, -1 left)
    // points to, allowing the target to be up to tolerance behind.
    public static bool IsInFront(float selfX, float targetX, int facing, float tolerance)
    {
        float side = facing >= 0 ? 1f : -1f;
        return (targetX - selfX) * side >= -tolerance;
    }
}
