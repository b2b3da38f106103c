/*
 * The project's physics layers, as indices (Integer) and as masks (Bitwise). Both are read from
 * the layer-name table through LayerMask.NameToLayer, so they always agree with it.
 */
using UnityEngine;

public static class Layers
{
    // Layer indices, for GameObject.layer.
    public static class Integer
    {
        public static readonly int Ignore_Raycast = LayerMask.NameToLayer("Ignore Raycast");
        public static readonly int Trampoline = LayerMask.NameToLayer("Trampoline");
        public static readonly int RigidbodyWalkable = LayerMask.NameToLayer("RigidbodyWalkable");
        public static readonly int Player = LayerMask.NameToLayer("Player");
        public static readonly int NPC = LayerMask.NameToLayer("NPC");
        public static readonly int RigidbodyNotWalkable = LayerMask.NameToLayer("RigidbodyNotWalkable");
        public static readonly int RigidbodyNoCollision = LayerMask.NameToLayer("RigidbodyNoCollision");
        public static readonly int OnlyIgnoreRaycast = LayerMask.NameToLayer("OnlyIgnoreRaycast");
    }

    // Layer masks, for physics queries.
    public static class Bitwise
    {
        public static readonly int Ground = LayerMask.GetMask("Ground");
        public static readonly int Water = LayerMask.GetMask("Water");
        public static readonly int NPC = LayerMask.GetMask("NPC");
    }
}
