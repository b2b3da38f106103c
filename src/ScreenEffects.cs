/*
 * Shared particle bursts, reached through ScreenEffects.S: each Launch places its particle system at the
 * given point (turned along the surface normal where one is given) and emits a burst there.
 */
using UnityEngine;

public class ScreenEffects : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites it, so with several instances the last one to wake serves every Launch
    /// call.
    /// </summary>
    public static ScreenEffects S;

    public ParticleSystem puffParticles;
    public int puffCount = 12;
    public ParticleSystem smallPuffParticles;
    public int smallPuffCount = 6;
    public ParticleSystem jumpParticles;
    public int jumpCount = 8;
    public ParticleSystem kickParticles;
    public ParticleSystem altKickParticles;
    public int kickCount = 10;
    public ParticleSystem waterParticles;
    public int waterCount = 15;

    /// <summary>
    /// Kicks use altKickParticles only while this is set and that system is assigned; otherwise
    /// they fall back to kickParticles.
    /// </summary>
    [HideInInspector] public bool useAltKickParticles = false;

    void Awake()
    {
        S = this;
    }

    public void LaunchPuffParticle(Vector3 position)
    {
        Emit(puffParticles, position, Quaternion.identity, puffCount);
    }

    public void LaunchSmallPuff(Vector3 position)
    {
        Emit(smallPuffParticles, position, Quaternion.identity, smallPuffCount);
    }

    public void LaunchJumpParticle(Vector2 point, Vector2 normal, float z)
    {
        // The 2D point gets its depth from z; the rotation turns the system's up axis onto the
        // normal, so a normal of (1, 0) points the burst to the right.
        Emit(jumpParticles, new Vector3(point.x, point.y, z), Quaternion.FromToRotation(Vector3.up, normal), jumpCount);
    }

    public void LaunchKickParticle(Vector2 point, Vector2 normal)
    {
        ParticleSystem particles = useAltKickParticles && altKickParticles != null ? altKickParticles : kickParticles;
        // The Vector2 point becomes a Vector3 at z = 0.
        Emit(particles, point, Quaternion.FromToRotation(Vector3.up, normal), kickCount);
    }

    public void LaunchWaterParticle(Vector3 position)
    {
        Emit(waterParticles, position, Quaternion.identity, waterCount);
    }

    void Emit(ParticleSystem particles, Vector3 position, Quaternion rotation, int count)
    {
        // A launch whose system is not assigned emits nothing and gives no error.
        if (particles == null)
        {
            return;
        }

        // EmitParams sets only the position, so the normal's rotation reaches the burst only
        // through the transform.
        particles.transform.SetPositionAndRotation(position, rotation);

        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position;
        // Particles spread over the system's emission shape around the position instead of all
        // starting on one point.
        emitParams.applyShapeToPosition = true;
        particles.Emit(emitParams, count);
    }
}
