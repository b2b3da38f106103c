// Stand-in for UnityEngine.ParticlePhysicsExtensions and ParticleCollisionEvent: collision events and trigger
// particles are state that the host or a test supplies (AddCollisionEvent, SetTriggerParticles) before sending
// OnParticleCollision / OnParticleTrigger, as the physics engine would.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ParticleCollisionEvent
    {
        private Vector3 eventIntersection;
        private Vector3 eventNormal;
        private Vector3 eventVelocity;
        private Component eventCollider;

        public ParticleCollisionEvent(Vector3 intersection, Vector3 normal, Vector3 velocity, Component colliderComponent)
        {
            eventIntersection = intersection;
            eventNormal = normal;
            eventVelocity = velocity;
            eventCollider = colliderComponent;
        }

        public Vector3 intersection { get { return eventIntersection; } }
        public Vector3 normal { get { return eventNormal; } }
        public Vector3 velocity { get { return eventVelocity; } }
        public Component colliderComponent { get { return eventCollider; } }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            // Stored events are never cleared, so every event added so far is returned at any
            // time, while Unity gives only the current collision's events inside
            // OnParticleCollision.
            collisionEvents.Clear();
            List<ParticleCollisionEvent> stored;
            if (go != null && ps.collisionEvents.TryGetValue(go, out stored))
            {
                collisionEvents.AddRange(stored);
            }
            return collisionEvents.Count;
        }

        public static int GetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles)
        {
            particles.Clear();
            List<ParticleSystem.Particle> stored;
            if (ps.triggerParticles.TryGetValue(type, out stored))
            {
                particles.AddRange(stored);
            }
            return particles.Count;
        }

        public static void SetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles)
        {
            // Only replaces the list that GetTriggerParticles returns; unlike Unity, edited
            // particles are not written back into the system's live particles.
            ps.triggerParticles[type] = new List<ParticleSystem.Particle>(particles);
        }

        // Host/test side: records a collision of the system's particles with `other`.
        public static void AddCollisionEvent(this ParticleSystem ps, GameObject other, ParticleCollisionEvent collisionEvent)
        {
            List<ParticleCollisionEvent> stored;
            if (!ps.collisionEvents.TryGetValue(other, out stored))
            {
                stored = new List<ParticleCollisionEvent>();
                ps.collisionEvents[other] = stored;
            }
            stored.Add(collisionEvent);
        }
    }
}
