/*
 * IsPiku on a collider: whether it is the body collider of one of the scene's player characters.
 * The rule is LevelSpecific.IsPiku's, which also keeps the match in LevelSpecific.S.lastAskedPiku
 * for the callers that read it right after the check.
 */
using UnityEngine;

public static class Collider2DExtension
{
    public static bool IsPiku(this Collider2D collider)
    {
        if (LevelSpecific.S == null)
        {
            return false;
        }
        return LevelSpecific.S.IsPiku(collider, out _);
    }
}
