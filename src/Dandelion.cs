/*
 * A Flower that, on its first launch, swaps to the launched mesh and materials and plays its
 * particles; later launches do nothing.
 */
using UnityEngine;

public class Dandelion : Flower
{
    public ParticleSystem particles;
    public MeshRenderer meshRenderer;
    public MeshFilter meshFilter;
    public Mesh mesh_full;
    public Mesh mesh_launched;
    public Material[] mat_full;
    public Material[] mat_launched;

    private bool hasBend;

    public override void OnLaunch()
    {
        if (hasBend) return;
        hasBend = true;

        meshFilter.sharedMesh = mesh_launched;
        meshRenderer.sharedMaterials = mat_launched;
        particles.Play();
    }
}
