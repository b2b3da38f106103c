// Stand-in for TextMeshPro's event hub: TEXT_CHANGED_EVENT, raised by a text component when its text changes,
// and FastAction, the listener list it is made of.
using System;
using System.Collections.Generic;

namespace TMPro
{
    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();

        public static void ON_TEXT_CHANGED(UnityEngine.Object obj)
        {
            TEXT_CHANGED_EVENT.Call(obj);
        }
    }

    public class FastAction<A>
    {
        private readonly List<Action<A>> m_Delegates = new List<Action<A>>();

        // A listener is added once; adding it again does nothing.
        public void Add(Action<A> rhs)
        {
            if (!m_Delegates.Contains(rhs))
            {
                m_Delegates.Add(rhs);
            }
        }

        public void Remove(Action<A> rhs)
        {
            m_Delegates.Remove(rhs);
        }

        // Calls every listener; listeners may add or remove listeners while being called.
        public void Call(A a)
        {
            Action<A>[] snapshot = m_Delegates.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                snapshot[i](a);
            }
        }
    }
}
