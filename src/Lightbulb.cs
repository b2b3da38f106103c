/*
 * Lights a bulb the first time Piku touches it. A normal TurnOn also plays particles and sound and
 * disables the collider so it cannot trigger again, while an instant one only swaps the mesh.
 */
using UnityEngine;

public class Lightbulb : MonoBehaviour
{
    public ParticleSystem particles_on;
    public Mesh mesh_off;
    public Mesh mesh_on;
    public MeshFilter meshFilter;
    public SFX_Object SFX_On;
    public Collider2D collido;
    public bool isOn;



    public void TurnOn(bool instant = false)
    {
        meshFilter.sharedMesh = mesh_on;

        if (!instant) {
            particles_on.Play();
            GameManager.SoundSystem.PlayW_SFX(SFX_On, transform.position);
            collido.enabled = false;
        }

        isOn = true;
    }


    public void TurnOff(bool instant = false)
    {
        // Only the mesh and flag change, so a collider disabled by TurnOn stays disabled.
        meshFilter.sharedMesh = mesh_off;
        isOn = false;
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Do nothing if it's not Piku.
        if (!collision.IsPiku()) {
            return;
        }

        if (!isOn) {
            TurnOn();
        }
    }
}
