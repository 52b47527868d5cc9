// Stand-in of Unity's UnityEngine.Events: UnityAction and UnityEvent with real run-time listener lists
// (Unity's persistent, inspector-made calls do not exist here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only the zero-, one- and two-argument forms; Unity also has three- and four-argument
    /// UnityAction and UnityEvent.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private readonly List<Delegate> m_Calls = new List<Delegate>();

        private protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                m_Calls.Add(call);
            }
        }

        private protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(existing => existing.Target == call?.Target && existing.Method == call?.Method);
        }

        // The listeners as they are when the invocation starts; a listener's exception goes to the caller.
        private protected Delegate[] Calls()
        {
            return m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls())
            {
                call(arg0, arg1);
            }
        }
    }
}
