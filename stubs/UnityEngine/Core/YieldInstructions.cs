// Stand-in for UnityEngine's yield instructions (YieldInstruction, Coroutine, WaitForSeconds,
// WaitForFixedUpdate, WaitForEndOfFrame, CustomYieldInstruction, WaitUntil, WaitForSecondsRealtime)
// and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal CoroutineWait wait;
        internal double resumeAt;
        internal long yieldSerial;
        internal int yieldFrame;
        internal object waitTarget;
        internal bool done;
        internal List<Coroutine> waiters;

        internal Coroutine()
        {
        }
    }

    internal enum CoroutineWait
    {
        None,
        NextFrame,
        Seconds,
        FixedUpdate,
        EndOfFrame,
        Coroutine,
        AsyncOperation
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_WaitUntil; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_AllowSceneActivation = true;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        /// <summary>
        /// Complete sets progress to 1 and isDone to true whatever allowSceneActivation holds, and
        /// nothing else reads that flag; in Unity a scene load with allowSceneActivation false
        /// stops at progress 0.9 and isDone stays false until the flag is set true.
        /// </summary>
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
