/*
 * Launches coloured particle bursts at random points around the object, along with a sound, while
 * the component is enabled. Play and Stop just toggle enabled, so Update acts as the firing loop,
 * and Start turns it off until Play is called.
 */
using UnityEngine;

public class Fireworks : MonoBehaviour
{
    public ParticleSystem particles;
    public UnityEngine.ParticleSystem.EmitParams partParams;
    private bool isPlaying = false;
    private Transform selfTransform;

    public Color[] colors;

    [Space]
    [Header("Audio")]
    public SFX_Object SFX_Fireworks;

    // Start is called before the first frame update
    void Start()
    {
        selfTransform = this.transform;
        this.enabled = false;
    }

    [ExposeInEditor(RuntimeOnly = true)]
    public void Play()
    {
        this.enabled = true;
    }

    [ExposeInEditor(RuntimeOnly = true)]
    public void Stop()
    {
        this.enabled = false;
    }
    private float nextFire;
    public float range = 5f;

    // Update is called once per frame
    void Update()
    {
        if (nextFire > Time.time)
            return;
        // The next burst is scheduled a random 0.1 to 1 seconds after this one.
        nextFire = Time.time + Random.Range(0.1f, 1f);
        Fire();
    }

    private void Fire()
    {
        partParams.applyShapeToPosition = true;
        // The burst is centred at a random point within range of the object, and colors must hold
        // at least one entry for the colour pick.
        partParams.position = (Vector2)selfTransform.position + Random.insideUnitCircle * range;
        partParams.startColor = colors[Random.Range(0, colors.Length)];
        // The integer Random.Range excludes its upper bound, so each burst has 4 to 7 particles.
        particles.Emit(partParams, Random.Range(4, 8));
        GameManager.SoundSystem.PlayW_SFX(SFX_Fireworks, partParams.position);
    }
    /// <summary>
    /// Shows the range radius in the editor while the object is selected.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
