// Stand-in for Unity's UnityEvent (engine not available here): persistent listeners (wired by the scene,
// serialized so Instantiate copies them) run first, then the ones added at runtime.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        List<TAction> m_PersistentCalls = new List<TAction>();
        [NonSerialized] List<TAction> calls; // runtime listeners, not copied by Instantiate

        public void AddListener(TAction call) => (calls ??= new List<TAction>()).Add(call);
        public void RemoveListener(TAction call) => calls?.RemoveAll(c => c.Equals(call));
        public void RemoveAllListeners() => calls?.Clear(); // persistent ones stay, as in Unity
        public int GetPersistentEventCount() => m_PersistentCalls?.Count ?? 0;

        // Host: a listener the scene would have wired in the editor.
        public void AddPersistentListener(TAction call) => (m_PersistentCalls ??= new List<TAction>()).Add(call);

        protected TAction[] Calls()
        {
            var all = new List<TAction>();
            if (m_PersistentCalls != null) all.AddRange(m_PersistentCalls);
            if (calls != null) all.AddRange(calls);
            return all.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var c in Calls()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var c in Calls()) c(arg0); }
    }
}
