/*
 * A directed link from Source to Destination that an NPC crosses in the way its Type says. Its cost
 * is the distance between the two nodes plus ExtraCost, so the straight distance is an admissible
 * heuristic. ApplyTo sets the NPC's inputs for one frame of the crossing.
 */
using UnityEngine;

namespace Pikuniku.Navigation
{
    [System.Serializable]
    public class Edge
    {
        public Node Source;
        public Node Destination;
        public EdgeType Type;
        public float ExtraCost;
        public bool Enabled = true;

        public Edge()
        {
        }

        public Edge(Node source, Node destination, EdgeType type, float extraCost = 0)
        {
            Source = source;
            Destination = destination;
            Type = type;
            ExtraCost = extraCost;
        }

        public float Cost(NPC npc = null)
        {
            return Vector3.Distance(Source.Position, Destination.Position) + ExtraCost;
        }

        public bool IsAvailableFor(NPC npc, bool ignoreDisabled = false)
        {
            return ignoreDisabled || Enabled;
        }

        public static float Heuristic(NPC npc, Node from, Node goal)
        {
            return Vector3.Distance(from.Position, goal.Position);
        }

        public void ApplyTo(NPC npc, float maxWalkingSpeed)
        {
            float side = Mathf.Sign(Destination.Position.x - Source.Position.x);
            npc.axisHorizontal = side * maxWalkingSpeed;

            Vector2 position = npc.bodyRb.position;
            bool nearSource = Vector2.Distance(position, Source.Position) < Vector2.Distance(position, Destination.Position);
            switch (Type)
            {
                case EdgeType.Jump:
                    npc.buttonJump = nearSource && npc.state_Movement == NPC.movementEnum.Walk;
                    break;
                case EdgeType.Zipline:
                    npc.buttonAction = nearSource && npc.state_Movement == NPC.movementEnum.Walk;
                    break;
                case EdgeType.Swim:
                    npc.buttonJump = Destination.Position.y > position.y;
                    break;
            }
        }
    }
}
