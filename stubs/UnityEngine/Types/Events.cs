// Stand-in for UnityEngine.Events' UnityEvent and UnityAction (own code, written from the game's callers): real listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
        public abstract int GetListenerCount();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) m_calls.Add(call); }
        /// <summary>
        /// Removes only the first matching entry, so a listener added twice stays once; Unity
        /// removes every runtime entry with that target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public override void RemoveAllListeners() { m_calls.Clear(); }
        public override int GetListenerCount() { return m_calls.Count; }

        // Listeners added or removed during Invoke take effect from the next Invoke.
        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call != null) m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
        public override void RemoveAllListeners() { m_calls.Clear(); }
        public override int GetListenerCount() { return m_calls.Count; }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
        }
    }
}
