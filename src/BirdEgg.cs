/*
 * Runs an egg that cracks a stage each time it is kicked. Each kick from the KickModule swaps in
 * the next mesh of EggBreakMesh and shakes the visible mesh briefly; a kick on the last mesh
 * breaks the egg instead. Breaking plays particles and destroys the kick module, the mesh object,
 * the collider and the rigidbody, then marks the egg destroyed. Update runs only while a shake is
 * active.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class BirdEgg : MonoBehaviour
{
    public Transform selfTransform;
    public Transform MeshTransform;
    public Rigidbody2D rb;
    public KickModule km;
    public Collider2D collido;
    public MeshFilter meshFilter;
    public ParticleSystem particleSys;

    public Mesh[] EggBreakMesh;

    [ReadOnly]
    public int          BreakIndex = 0;
    public float        ShakeDuration = 0.3f;
    float               ShakeCurrentDuration = 0.3f;


    public SFX_Object SFX_EggKick;
    public SFX_Object SFX_EggBreak;

    public bool isDestroyed;

    // Start is called before the first frame update
    void Start()
    {
        km.Event_Kicked += GetKicked;
        // Idle until Shake turns Update on.
        enabled = false;
    }

    void Update()
    {
        if (ShakeCurrentDuration > 0)
        {
            ShakeUpdate();
            ShakeCurrentDuration -= Time.deltaTime;
        }
        else
        {
            // When the shake ends, the mesh goes back to its centre and updates stop.
            MeshTransform.localPosition = Vector3.zero;
            enabled = false;
        }
    }

    public void ShakeUpdate()
    {
        // Each frame the mesh is offset at random within a 0.1 radius around its centre.
        MeshTransform.localPosition = Vector2.zero + (Random.insideUnitCircle * 0.1f);
    }

    public void Shake(float duration)
    {
        ShakeCurrentDuration = duration;
        enabled = true;
    }

    private void AddToBreak()
    {
        // The number of kicks equals the mesh count: with 3 meshes, kicks move the index from 0 to
        // 1 and then 2, and the third kick breaks the egg.
        if (BreakIndex == EggBreakMesh.Length - 1)
        {
            Break();
            GameManager.SoundSystem.PlayW_SFX(SFX_EggBreak, MeshTransform.position, 1);
            return;
        }

        GameManager.SoundSystem.PlayW_SFX(SFX_EggKick, MeshTransform.position, 1);

        BreakIndex++;
        meshFilter.sharedMesh = EggBreakMesh[BreakIndex];
        Shake(ShakeDuration);
    }

    public void GetKicked(NPC npc, Vector2 position, Vector2 direction)
    {
        AddToBreak();
    }

    private void Break()
    {
        particleSys.Play();
        // Removing the kick module stops any further kick events from reaching the egg.
        Destroy(km);
        Destroy(MeshTransform.gameObject);

        Destroy(collido);
        Destroy(rb);

        isDestroyed = true;
        enabled = false;
    }
}
