/*
 * Tests whether NPCs or transforms lie in an axis-aligned box centred on this object, and wraps
 * those tests as yield instructions for event coroutines.
 */
using UnityEngine;

namespace Pikuniku.Event
{
    public class EventTrigger : MonoBehaviour
    {
        public Vector2 size;

        public bool IsInside(NPC npc)
        {
            return IsInside(npc.bodyRb.transform);
        }

        public bool IsInside(Transform t)
        {
            Vector3 pos = t.transform.position;

            // The box edges count as inside. For example, a trigger at (0, 0) with size (4, 2)
            // accepts x from -2 to 2 and y from -1 to 1; z is ignored.
            return pos.x >= transform.position.x - size.x/2 && pos.x <= transform.position.x + size.x/2
                && pos.y >= transform.position.y - size.y/2 && pos.y <= transform.position.y + size.y/2;
        }

        public bool IsInside(params NPC[] npcs)
        {
            foreach (var npc in npcs)
            {
                // Every NPC must be inside. An empty list counts as inside.
                if (!IsInside(npc.bodyRb.transform)) return false;
            }
            return true;
        }

        public CustomYieldInstruction WaitUntilInside(NPC npc)
        {
            return WaitUntilInside(npc.bodyRb.transform);
        }

        public CustomYieldInstruction WaitUntilInside(Transform t)
        {
            return new WaitUntil(() => IsInside(t));
        }

        public CustomYieldInstruction WaitUntilInside(params NPC[] npcs)
        {
            // With no NPCs this wait ends at once.
            return new WaitUntil(() => IsInside(npcs));
        }

        public CustomYieldInstruction WaitUntilOutside(NPC npc)
        {
            return WaitUntilOutside(npc.bodyRb.transform);
        }

        public CustomYieldInstruction WaitUntilOutside(Transform t)
        {
            return new WaitUntil(() => !IsInside(t));
        }

        public CustomYieldInstruction WaitUntilOutside(params NPC[] npcs)
        {
            // This wait ends as soon as any single NPC leaves, not when all of them have. With no
            // NPCs it never ends.
            return new WaitUntil(() => !IsInside(npcs));
        }
        
        void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // The red outline is always drawn; a faint fill is added when the object is selected.
            Gizmos.DrawWireCube(transform.position, size);
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1,0,0,0.1f);
            Gizmos.DrawCube(transform.position, size);
        }
    }
}
