/*
 * Runs a subclass's event coroutine and tracks its progress as not started, in progress or
 * completed. The event either starts on scene start or is started by StartEvent. Other coroutines
 * can yield on WaitUntilDone.
 */
using System.Collections;
using UnityEngine;

namespace Pikuniku.Event
{
    public abstract class EventScript : MonoBehaviour
    {
        [Header("State")] [ReadOnly]
        public EventState State;
        public bool CanRestart;
        public abstract IEnumerator EventsCoroutine();
        public bool StartsWithScene = true;

        public virtual void Start()
        {
            // Without a start call, the event waits for StartEvent to be called.
            if(StartsWithScene) StartEvent();
        }

        public void StartEvent()
        {
            // Check if it's startable
            if(State == EventState.NOT_STARTED || (State == EventState.COMPLETED && CanRestart))
                // Start coroutine
                StartCoroutine(_EventsCoroutine());
        }

        IEnumerator _EventsCoroutine()
        {
            // The state is set before the inner coroutine runs, so any StartEvent made during the
            // run is refused.
            State = EventState.IN_PROGRESS;
            yield return StartCoroutine(EventsCoroutine());
            // This line is only reached when the inner coroutine finishes. If it is stopped, for
            // example by disabling the object, the state stays in progress.
            State = EventState.COMPLETED;
        }

        public bool IsDone()
        {
            return State == EventState.COMPLETED;
        }

        public CustomYieldInstruction WaitUntilDone()
        {
            // WaitUntil re-checks IsDone every frame.
            return new WaitUntil(() => IsDone());
        }
        
        /// <summary>
        /// Compares rigidbody positions. It returns null for an empty list, and on a tie it keeps
        /// the earlier NPC.
        /// </summary>
        public static NPC GetClosestToNPC(NPC npc, params NPC[] npcs)
        {
            NPC closestNPC = null;
            float best = Mathf.Infinity;

            for (int i = 0; i < npcs.Length; i++)
            {
                float distance = Vector2.Distance(npc.bodyRb.position, npcs[i].bodyRb.position);
                if (distance < best)
                {
                    best = distance;
                    closestNPC = npcs[i];
                }
            }
            
            return closestNPC;
        }
    }
}
