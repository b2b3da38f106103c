/*
 * Plays step particles and a step sound when the Piku character moves through a wheat field.
 * Entering the trigger emits a burst at the edge the character crossed. While the character is
 * inside, Update emits another burst whenever particleTimer is done and the character moves faster
 * than 1 unit per second horizontally. Update is disabled at start and on exit, and enabled again
 * on entry.
 */
using UnityEngine;

[SelectionBase]
public class WheatFieldMaker : MonoBehaviour
{
    [System.Serializable]
    public class WheatLayer
    {
        public float offset;
        public float zIndex;

        public float minSpace = 0.15F;
        public float maxSpace = 0.25F;
    }

    public float length = 10F;
    public float maxScale = 1F;
    public float minScale = 0.75F;

    public GameObject particlePrefab;
    public ParticleSystem particleSys;
    public Transform particleTransform;
    public GameObject[] prefab;
    public Material material;
    public BoxCollider2D boxCollider;

    public WheatLayer[] layers;

    public SFX_Object SFX_OnStep;

    Timer particleTimer;

    private void Start()
    {
        enabled = false;
    }

    private void DestroyChildren()
    {
        // Children are gathered into an array first, because destroying them while indexing the
        // transform's children would shift the remaining indices.
        GameObject[] ChildToDelete = new GameObject[transform.childCount];

        for (int i = 0; i < ChildToDelete.Length; i++)
        {
            ChildToDelete[i] = transform.GetChild(i).gameObject;
        }

        foreach (GameObject item in ChildToDelete)
        {
            DestroyImmediate(item);
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        // The box starts at the object's position and spans length along x and 2 units up.
        Gizmos.DrawWireCube(transform.position + Vector3.right * length / 2 + Vector3.up, Vector3.forward + Vector3.right * length + Vector3.up * 2);
    }

    private void Update()
    {
        if (PikuInIt)
        {
            if (particleTimer.IsDone())
            {
                if (Mathf.Abs(LevelSpecific.S.Piku.bodyRb.velocity.x) > 1)
                {
                    EmitAtPosition(LevelSpecific.S.Piku.bodyRb.position);
                    GameManager.SoundSystem.PlayW_SFX(SFX_OnStep, LevelSpecific.S.Piku.bodyRb.position);
                    // Restarting the timer makes the next step wait for it again.
                    particleTimer.Start(true);
                }
            }
        }
    }

    public void EmitAtPosition(Vector3 position)
    {
        // Only x follows the given position; the emitter keeps its own height and depth, so bursts
        // stay on the field's line.
        position.y = particleTransform.position.y;
        position.z = particleTransform.position.z;
        particleTransform.position = position;
        particleSys.Emit(5);
    }

    // PIKU TRIGER LOGIC
    public bool PikuInIt = true;

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Without a particle system the entry is ignored entirely, so Update is never enabled.
        if (!particleSys) { return; }
        if (collision.IsPiku())
        {
            enabled = true;
            PikuInIt = true;
            particleTimer.duration = 0.5f;
            particleTimer.Start(true);

            Vector3 po = collision.bounds.center;

            // Picks the edge that crossed into the field: for a field spanning x 0 to 10 and a
            // collider spanning -0.7 to 0.3, the center -0.2 lies left of the field, so the burst
            // is placed at 0.3.
            if (collision.bounds.center.x < boxCollider.bounds.min.x)
            {
                po.x = collision.bounds.max.x;
            }
            else if (collision.bounds.center.x > boxCollider.bounds.max.x)
            {
                po.x = collision.bounds.min.x;
            }
            else
            {
                po.x = collision.bounds.center.x;
            }

            EmitAtPosition(po);
            GameManager.SoundSystem.PlayW_SFX(SFX_OnStep, po);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.IsPiku())
        {
            PikuInIt = false;
            enabled = false;
        }
    }
}
