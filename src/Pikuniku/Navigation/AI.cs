/*
 * Drives an NPC along a navigation graph without player input. Update picks a behaviour from
 * State: in FOLLOW it walks toward Target until within MaxDistance, and in LEAD it stays between
 * MinDistance and MaxDistance of LeadTarget by heading to DestinationTarget or back to LeadTarget.
 * Movement goes through MoveTowardsTarget, which asks graph for a list of edges from the node
 * nearest the NPC to the node nearest Target, applies the current edge to the NPC each frame and
 * advances when NextNodeReached says that edge's destination was crossed. _path, _edgeIndex and
 * _currentEdge are shared state, and a null _currentEdge means no path is left. Two timers restart
 * the work: lostTimer forces a new path when an edge takes too long, and stuckTimer makes the NPC
 * jump when it stops moving.
 */
using System.Collections.Generic;
using FTF.Utilities.Attributes;
using UnityEngine;

namespace Pikuniku.Navigation
{
    /// <summary>
    /// Written by the AI each frame: FOLLOWING while an edge is applied, REACHED when in range or
    /// the path ran out, UNREACHABLE when no path exists, and IDLE while LEAD holds position.
    /// </summary>
    public enum AIResult
    {
        FOLLOWING,
        IDLE,
        REACHED,
        UNREACHABLE
    }

    /// <summary>
    /// Values are distinct bits, so they can be combined as in FOLLOW | LEAD (5) in the inspector
    /// conditions below.
    /// </summary>
    public enum AIState
    {
        IDLE = 0,
        FOLLOW = 1,
        PATROL = 2,
        LEAD = 4
    }

    /// <summary>
    /// Simulates an NPC walking around a particular graph, without user input
    /// </summary>
    [RequireComponent(typeof(NPC))]
    public class AI : MonoBehaviour
    {
        [Header("Character")]
        [AutoFind(typeof(NPC))]
        public NPC npc;
        public Graph graph;

        [Header("AI State")]
        [ReadOnly] public bool paused = false;
        /// <summary>
        /// Read in Update every frame; setting it directly skips the timer restarts and path work
        /// done by Follow, Patrol and Lead.
        /// </summary>
        public AIState State;
        [ReadOnly] public AIResult Result;
        public Transform Target;
        [A_ShowIf("State", AIState.LEAD)] public Transform DestinationTarget;
        [A_ShowIf("State", AIState.LEAD)] public Transform LeadTarget;
        /// <summary>
        /// In FOLLOW this is the distance at which the NPC stops; in LEAD it is the distance beyond
        /// which it turns back to LeadTarget.
        /// </summary>
        [A_ShowIf("State", AIState.FOLLOW | AIState.LEAD)] public float MaxDistance;
        /// <summary>
        /// In LEAD, when closer than this to LeadTarget, the NPC heads for DestinationTarget.
        /// </summary>
        [A_ShowIf("State", AIState.LEAD)] public float MinDistance;
        [A_ShowIf("State", AIState.PATROL)] public Transform[] TargetPoints;
        /// <summary>
        /// Index into TargetPoints; reset to 0 by Patrol and read by the gizmo drawing.
        /// </summary>
        private int TargetPointIndex;

        [Header("Stall Detection")]
        [Tooltip("This timer activates if the NPC gets stuck for too long")]
        public Timer stuckTimer;
        /// <summary>
        /// Last position at which the NPC had moved more than stuckEpsilon. It is only updated when
        /// that happens, so slow creeping still lets stuckTimer run out.
        /// </summary>
        private Vector2 _previousPosition;
        /// <summary>
        /// Edges from the node nearest the NPC to the node nearest the goal, in travel order;
        /// _edgeIndex points at _currentEdge within it.
        /// </summary>
        private List<Edge> _path;
        private Edge _currentEdge;
        private int _edgeIndex;
        private Node _sourceNode;

        /// <summary>
        /// Goal position passed to the last path calculation; HasDestinationChanged measures
        /// Target's movement from here.
        /// </summary>
        private Vector3 _goalPosition;
        private Node _goalNode;

        [Space]
        [Tooltip("This timer activates if you don't reach the destination node within a reasonable amount of time")]
        public Timer lostTimer;

        [Header("Debug")]
        public bool debugGraph = false;
        public bool debugCost = false;
        public bool debugPath = false;

        /// <summary>
        /// Scales the walking input passed to each edge's ApplyTo.
        /// </summary>
        [Range(0, 1)] public float maxWalkingSpeed = 1;
        public float stuckEpsilon = 0.01f;
        /// <summary>
        /// Distance Target may drift from _goalPosition before a new goal node is looked up.
        /// </summary>
        public float goalEpsilon = 0.01f;

        /// <summary>
        /// Unity Start function, with initialization logic
        /// </summary>
        void Start()
        {
            // Initialize tracking logic
            _previousPosition = npc.bodyRb.position;
            // Target must be assigned before Start, since CalculatePath reads its position.
            CalculatePath();
        }

        /// <summary>
        /// Update the AI settings to have the NPC follow a particular Transform
        /// </summary>
        public void Follow(Transform target)
        {
            State = AIState.FOLLOW;
            Result = AIResult.FOLLOWING;
            Target = target;
            // The path is computed at once, so the next Update already has an edge. The timers
            // restart so that the new order does not trip a stall or lost check left over from
            // before.
            CalculatePath();
            stuckTimer.Start(true);
            lostTimer.Start(true);
        }

        /// <summary>
        /// Update the AI settings to have the NPC patrol a given list of Transforms
        /// </summary>
        public void Patrol(Transform[] targetPoints)
        {
            State = AIState.PATROL;
            Result = AIResult.FOLLOWING;
            TargetPoints = targetPoints;
            TargetPointIndex = 0;
            stuckTimer.Start(true);
            lostTimer.Start(true);
        }

        /// <summary>
        /// Update the AI settings to have the NPC hold within a certain distance away from the lead target
        /// </summary>
        public void Lead(Transform leadTarget, Transform target)
        {
            // No path is computed here; Update chooses Target each frame, and MoveTowardsTarget
            // recalculates when that goal differs from _goalPosition.
            State = AIState.LEAD;
            Result = AIResult.FOLLOWING;
            LeadTarget = leadTarget;
            Target = target;
            stuckTimer.Start(true);
            lostTimer.Start(true);
        }

        /// <summary>
        /// Pauses the AI, preventing movement
        /// </summary>
        public void Pause()
        {
            // Inputs are cleared here because Update returns early while paused and would no
            // longer reset them itself.
            Input.Reset(npc);
            paused = true;
        }

        /// <summary>
        /// Resume the AI after pausing
        /// </summary>
        public void Resume()
        {
            paused = false;
            // The timers restart so that time spent paused does not count as being stuck or lost.
            stuckTimer.Start(true);
            lostTimer.Start(true);
        }

        void OnEnable()
        {
            stuckTimer.Start(true);
            lostTimer.Start(true);
        }

        /// <summary>
        /// Returns false, keeping the current path, when Target is within goalEpsilon of
        /// _goalPosition or still maps to _goalNode. For example, with goalEpsilon 0.01, a target
        /// that moved 0.005 units skips the node lookup entirely.
        /// </summary>
        private bool HasDestinationChanged()
        {
            // If the distance between the goals is close enough, don't recalculate
            if (Vector3.Distance(_goalPosition, Target.position) < goalEpsilon)
                return false;

            // If the position change still maps toward the same goal Node, don't recalculate
            Node newGoalNode = graph.FindClosestNode(Target.position, npc);
            if (newGoalNode == _goalNode)
                return false;
            return true;
        }

        /// <summary>
        /// Calculates a path from the NPC's current position to the Target's positions
        /// </summary>
        private void CalculatePath()
        {
            CalculatePath(npc.bodyRb.position, Target.position);
        }

        /// <summary>
        /// Calculates a path from a given position to another
        /// </summary>
        /// <param name="start">The starting position of the path</param>
        /// <param name="goal">The end position of the path</param>
        private void CalculatePath(Vector3 start, Vector3 goal)
        {
            // Stored before the lookup so that HasDestinationChanged measures later Target moves
            // from this point.
            _goalPosition = goal;

            Node sourceNode = graph.FindClosestNode(start, npc);
            Node goalNode = graph.FindClosestNode(goal, npc);
            _goalNode = goalNode;

            CalculatePath(sourceNode, goalNode);
        }

        /// <summary>
        /// Calculates a path from a given source node to a goal node
        /// </summary>
        private void CalculatePath(Node sourceNode, Node goalNode)
        {
            // An empty list (source and goal are the same node) is handled like null. Both leave
            // _currentEdge null, which MoveTowardsTarget reports as UNREACHABLE.
            _path = graph.FindPath(sourceNode, goalNode, npc);

            if (_path == null || _path.Count == 0)
            {
                _currentEdge = null;
            }
            else
            {
                _currentEdge = _path[0];
                _edgeIndex = 0;
                // lostTimer only restarts when a path was found.
                lostTimer.Start(true);
            }
        }

        /// <summary>
        /// Checks to see if the current node has been reached
        /// </summary>
        /// <returns>Whether the current node has been reached or not</returns>
        public bool NextNodeReached()
        {
            // If there is no path, there's no node to reach
            if (_currentEdge == null)
                return true;

            // Handle Ziplines and Trampolines differently from other edges - they will lead to nodes that are directly to the side horizontally
            if (_currentEdge.Type == EdgeType.Zipline || _currentEdge.Type == EdgeType.Trampoline)
            {
                // For these edges, "reached" means being closer to Destination than to Source. For
                // example, with the source at x 0 and the destination at x 4, the NPC counts as
                // arrived once past x 2.
                float sourceDistance = Vector3.Distance(npc.bodyRb.position, _currentEdge.Source.Position);
                float destinationDistance = Vector3.Distance(npc.bodyRb.position, _currentEdge.Destination.Position);

                // As certain types of edges, we consider the NPC to have reached the Node when his distance from the Node
                // is lower than his distance from the starting node
                return destinationDistance < sourceDistance;
            }

            // Simplify the logic by storing the goal position for readability
            Node source = _currentEdge.Source;
            Node destination = _currentEdge.Destination;

            // We haven't reached the node if we're below it
            if (_currentEdge.Type != EdgeType.Swim)
            {
                // Outside Swim edges, the NPC must be at or above the destination's height;
                // swimming may approach from below. It must also be no higher than the destination
                // plus the NPC's height.
                if (npc.bodyRb.position.y < destination.Position.y)
                    return false;
            }

            // Or if we're above it
            if (npc.bodyRb.position.y > destination.Position.y + npc.GetNPCHeight())
                return false;

            // Calculate whether or not we've crossed the Node goal plane
            const float operableArea = 0.25f;
            // The NPC must pass the destination by operableArea in the direction of travel. For
            // example, with the source at x 1 and the destination at x 3, it is reached at x >=
            // 3.25. Edges whose ends share an x never report reached here.
            if (source.Position.x < destination.Position.x)
                return (npc.bodyRb.position.x >= destination.Position.x + operableArea);
            else if (source.Position.x > destination.Position.x)
                return (npc.bodyRb.position.x <= destination.Position.x - operableArea);
            else
                return false;
        }

        /// <summary>
        /// Moves to the next node, or stays at the current value if already at the goal node<br />
        /// Returns false if we already reached the goal node
        /// </summary>
        public bool GoToNextNode()
        {
            // Needs _path to be non-null; MoveTowardsTarget only calls this while _currentEdge is
            // set, which implies a path.
            _edgeIndex++;
            if (_edgeIndex >= _path.Count)
            {
                _currentEdge = null;
                return false;
            }
            _currentEdge = _path[_edgeIndex];
            // Each new edge gets a fresh lostTimer, so the time limit applies per edge, not per
            // whole path.
            lostTimer.Start(true);
            return true;
        }

        /// <summary>
        /// Applies the AI's inputs necessary to move to the target node
        /// </summary>
        private void MoveTowardsTarget()
        {
            // Go to the next node, or recalculate the path if no path could be found
            if (HasDestinationChanged() || lostTimer.IsDone())
            {
                // Either a moved goal or an edge that took too long discards the rest of the path
                // and searches again from the NPC's current position.
                CalculatePath();
            }

            // If no path could be found, the target is unreachable
            if (_currentEdge == null)
            {
                Result = AIResult.UNREACHABLE;
                Input.Reset(npc);
                return;
            }

            // If the next node has been reached, go to the next node on the path
            if (NextNodeReached())
                GoToNextNode();

            // If there's still a path left, follow it
            if (_currentEdge != null)
            {
                // The edge is applied in the same frame it was advanced, so the NPC starts on the
                // next edge without an idle frame.
                Result = AIResult.FOLLOWING;
                _currentEdge.ApplyTo(npc, maxWalkingSpeed);
            }
            else
            {
                // Path exhausted: the last edge's destination was crossed.
                Result = AIResult.REACHED;
                Input.Reset(npc);
            }
        }

        /// <summary>
        /// Performs the AI update logic
        /// </summary>
        void Update()
        {
            if (paused)
                return;

            switch (State)
            {
                case AIState.IDLE:
                    break;
                case AIState.FOLLOW:
                    // The NPC moves only while farther than MaxDistance. For example, with
                    // MaxDistance 2, a distance of 3 walks, while 1.5 stops and clears the edge,
                    // which also turns off stall detection below.
                    float distance = Vector3.Distance(Target.position, npc.bodyRb.position);
                    if (distance > MaxDistance)
                    {
                        MoveTowardsTarget();
                    }
                    else
                    {
                        Result = AIResult.REACHED;
                        _currentEdge = null;
                        Input.Reset(npc);
                    }
                    break;
                case AIState.LEAD:
                    // distance was declared in the FOLLOW section; switch sections share one
                    // scope, so it is only reassigned here. For example, with MinDistance 2 and
                    // MaxDistance 5, distance 1 heads to DestinationTarget, 6 returns to
                    // LeadTarget, and 3 waits as IDLE.
                    distance = Vector3.Distance(LeadTarget.position, npc.bodyRb.position);
                    if (distance < MinDistance)
                    {
                        Target = DestinationTarget;
                    }
                    else if (distance > MaxDistance)
                        Target = LeadTarget;
                    else
                    {
                        Result = AIResult.IDLE;
                        _currentEdge = null;
                        Input.Reset(npc);
                        // Leaves before MoveTowardsTarget; the null _currentEdge also skips stall
                        // detection.
                        break;
                    }

                    MoveTowardsTarget();
                    break;
                default:
                    break;
            }

            // If this AI should be moving but isn't, make it jump to unstick itself
            if (_currentEdge != null)
            {
                // Runs only while an edge is active, so standing still on purpose never triggers a
                // jump.
                float deltaPosition = Vector2.Distance(npc.bodyRb.position, _previousPosition);
                if (deltaPosition > stuckEpsilon)
                {
                    stuckTimer.Start(true);
                    _previousPosition = npc.bodyRb.position;
                }
                if (stuckTimer.IsDone())
                {
                    stuckTimer.Start(true);
                    // Presses jump through the NPC's button flag and restarts the timer, so while
                    // still stuck the NPC jumps at most once per timer period.
                    npc.buttonJump = true;
                }
            }
        }

        public CustomYieldInstruction WaitUntilTargetReached()
        {
            // For coroutines: yields until Result is REACHED, and keeps waiting while it stays
            // otherwise, for example while State is IDLE.
            return new WaitUntil(() => Result == AIResult.REACHED);
        }

        /// <summary>
        /// Draws the entire graph via Unity Gizmos
        /// </summary>
        void OnDrawGizmos()
        {
            if (debugGraph && graph != null)
                NavigationManager.DrawGraph(graph, debugCost);
            if (debugPath && !paused)
            {
                if (_currentEdge != null)
                {
                    // A black line goes to the current edge's source and a grey line to its
                    // destination.
                    Debug.DrawLine(npc.bodyRb.position, _currentEdge.Source.Position, Color.black);
                    Debug.DrawLine(npc.bodyRb.position, _currentEdge.Destination.Position, Color.grey);
                }
                if (State != AIState.IDLE && _path != null)
                {
                    if (State == AIState.FOLLOW)
                        NavigationManager.DrawPath(_path, npc.bodyRb.position, Target.position, npc);
                    if (State == AIState.PATROL)
                        NavigationManager.DrawPath(_path, npc.bodyRb.position, TargetPoints[TargetPointIndex].position, npc);
                    if (State == AIState.LEAD)
                        NavigationManager.DrawPath(_path, npc.bodyRb.position, Target.position, npc);
                }
                if (State == AIState.PATROL && TargetPoints.Length > 0)
                {
                    // Draws the patrol route as a polyline through TargetPoints in order, stopping
                    // at the first unassigned entry.
                    Transform lastTarget = TargetPoints[0];
                    for (int targetIndex = 1; targetIndex < TargetPoints.Length; targetIndex++)
                    {
                        if (lastTarget == null || TargetPoints[targetIndex] == null)
                            break;
                        Debug.DrawLine(lastTarget.position, TargetPoints[targetIndex].position, Color.black);
                        lastTarget = TargetPoints[targetIndex];
                    }
                }
            }
        }
    }
}
