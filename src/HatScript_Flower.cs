using System;
using UnityEngine;

/// <summary>
/// On spawn and on each dab of the wearer, picks a random mesh different from the current one,
/// swaps it in, and plays particles and a sound.
/// </summary>
public class HatScript_Flower : HatScript
{
    private int CurrentIndex;
    public Mesh[] meshes;
    public MeshFilter meshFilter;
    public ParticleSystem particles;

    public SFX_Object SFX_OnHatChange;

    public override void OnSpawn(Piku piku)
    {
        SwitchHat();
        piku.Event_OnDab += SwitchHat;
        base.OnSpawn(piku);
    }

    public override void OnDespawn(Piku piku)
    {
        piku.Event_OnDab -= SwitchHat;
        base.OnDespawn(piku);
    }

    public void SwitchHat()
    {
        int rnd = UnityEngine.Random.Range(0, meshes.Length);

        // Rerolls until the index differs. CurrentIndex starts at 0, so the first pick also avoids
        // mesh 0, and at least two meshes are needed.
        while (CurrentIndex == rnd)
            rnd = UnityEngine.Random.Range(0, meshes.Length);

        CurrentIndex = rnd;
        meshFilter.sharedMesh = meshes[CurrentIndex];

        particles.Play();
        GameManager.SoundSystem.PlayW_SFX(SFX_OnHatChange, (Vector2)meshFilter.transform.position, 1);
    }
}
