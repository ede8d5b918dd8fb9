// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, calling their listeners in the order added.
// Instantiate copies an event's listeners (as the scene's wired calls are copied), pointed at the copy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract void CopyListeners(UnityEventBase from, Func<object, object> remap);
        /// <summary>The listener called on the copy's objects: its target (or the objects a lambda holds) remapped.</summary>
        protected static T Remap<T>(T call, Func<object, object> remap) where T : Delegate
        {
            object target = call.Target;
            if (target == null) return call;
            object copy = remap(target);
            if (ReferenceEquals(copy, target) && !(target is Object))
            {
                copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
                foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, remap(f.GetValue(target)));
            }
            return (T)Delegate.CreateDelegate(typeof(T), copy, call.Method);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override void CopyListeners(UnityEventBase from, Func<object, object> remap)
        {
            foreach (UnityAction a in ((UnityEvent)from).listeners) listeners.Add(Remap(a, remap));
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
        internal override void CopyListeners(UnityEventBase from, Func<object, object> remap)
        {
            foreach (UnityAction<T0> a in ((UnityEvent<T0>)from).listeners) listeners.Add(Remap(a, remap));
        }
    }
}
