// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, calling their listeners in the order added.
// A copy of a prefab (Instantiate) keeps the listeners that call into the prefab's own objects, pointed at the
// copies, as Unity keeps a prefab's persistent listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal void CopyTo(UnityEvent copy, Func<Delegate, Delegate> remap) { Listeners.Copy(listeners, copy.listeners, remap); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
        internal void CopyTo(UnityEvent<T0> copy, Func<Delegate, Delegate> remap) { Listeners.Copy(listeners, copy.listeners, remap); }
    }

    internal static class Listeners
    {
        internal static void Copy<T>(List<T> from, List<T> to, Func<Delegate, Delegate> remap) where T : Delegate
        {
            foreach (T a in from)
                if (remap(a) is T copy) to.Add(copy);
        }
    }
}
