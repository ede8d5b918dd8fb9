// Stand-in for the Unity engine's player loop: the scene roots, the scripts' lifecycle (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke timers and the frame clock. A host (the start,
// or a test) calls Frame() for each frame; nothing runs on its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time in one frame at timeScale 1.</summary>
        public const float FrameStep = 0.05f;
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>Called once a frame after the scripts' Update, with the scaled and unscaled step (tweens, animations).</summary>
        internal static event Action<float, float> Ticked;
        internal static event Action Resetting;
        /// <summary>Every exception a script threw during a frame, as Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public class Timer
        {
            public float due, repeat;
            public bool cancelled, done;
            public string method;
            public Action action;
        }

        /// <summary>Ends every object and clears the clock: a fresh engine (for a new run in one process).</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) go.DestroyTree();
            roots.Clear(); behaviours.Clear(); timers.Clear(); doomed.Clear(); Errors.Clear();
            Ticked = null;
            Resetting?.Invoke();
            Resetting = null;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Application.quitting = false;
        }

        internal static IEnumerable<GameObject> Roots() { return roots.ToArray(); }
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static void Added(Component c, bool activate = true)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (activate && c.gameObject.activeInHierarchy) Wake(mb);
        }
        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
        }
        internal static void Activate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(false)) Wake(mb);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                mb.StopAllCoroutines();
                if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
            }
        }
        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b is MonoBehaviour mb)
            {
                // Turning a script off calls OnDisable here even when its GameObject is inactive
                // or the script never woke; Unity calls OnDisable only on a script that was
                // enabled and active.
                if (enabled) Wake(mb);
                else Call(mb, "OnDisable");
            }
        }
        internal static void Removed(Component c, bool wasActive)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            if (wasActive && mb.enabled && mb.awoken) Call(mb, "OnDisable");
            if (mb.awoken) Call(mb, "OnDestroy");
            behaviours.Remove(mb);
        }

        internal static void DestroyLater(Object o) { if (!doomed.Contains(o)) doomed.Add(o); }
        private static void DestroyDoomed()
        {
            Object[] now = doomed.ToArray();
            doomed.Clear();
            foreach (Object o in now) Object.DestroyImmediate(o);
        }

        internal static Timer After(float seconds, Action action, string method = null, float repeat = -1f)
        {
            Timer t = new Timer { due = Time.time + seconds, action = action, method = method, repeat = repeat };
            timers.Add(t);
            return t;
        }

        /// <summary>Calls a script's method by name (Awake, Update, an Invoke target ...), as Unity does, if it has one.</summary>
        public static object Call(object target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }
        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Runs one frame: Start for new scripts, Update, coroutines, timers, tweens and animations, LateUpdate.</summary>
        public static void Frame()
        {
            // A frame takes time: background work the game started (its loading and saving threads) goes on meanwhile.
            System.Threading.Thread.Sleep(1);
            Time.Advance(FrameStep);
            SceneManagement.SceneManager.LoadPending();
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.started && Running(mb))
                {
                    mb.started = true;
                    // Unity runs a Start that returns IEnumerator as a coroutine; here the
                    // returned value is dropped, so the body of such a Start never runs.
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in live) if (Running(mb)) Call(mb, "Update");
            foreach (Timer t in timers.ToArray())
            {
                if (t.cancelled || Time.time < t.due) continue;
                if (t.repeat > 0f) t.due += t.repeat; else { t.done = true; timers.Remove(t); }
                try { t.action(); } catch (Exception e) { Report(e); }
            }
            timers.RemoveAll(t => t.cancelled);
            foreach (MonoBehaviour mb in live)
                foreach (Coroutine c in mb.coroutines.ToArray()) c.Step();
            try { Ticked?.Invoke(Time.deltaTime, Time.unscaledDeltaTime); } catch (Exception e) { Report(e); }
            foreach (MonoBehaviour mb in live) if (Running(mb)) Call(mb, "LateUpdate");
            DestroyDoomed();
        }
        private static bool Running(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>Runs frames for the given seconds of game time at the current time scale (at least one frame).</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            do Frame(); while (Time.unscaledTime < end - 0.0001f && !Application.quitting);
        }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Func<bool> waiting;
        public bool finished;
        internal string Method;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            Method = routine?.GetType().Name.Split('>')[0].TrimStart('<');
        }
        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
        internal void Stop() { finished = true; owner.coroutines.Remove(this); }

        internal void Step()
        {
            if (finished) return;
            if (waiting != null)
            {
                if (!waiting()) return;
                waiting = null;
            }
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top != null && top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); Stop(); return; }
                if (finished) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = Until(y);
                return;
            }
            Stop();
        }
        private static Func<bool> Until(object y)
        {
            switch (y)
            {
                case WaitForSeconds w: { float end = Time.time + w.seconds; return () => Time.time >= end - 0.0001f; }
                case Coroutine c: return () => c.finished;
                case AsyncOperation op: return () => op.isDone;
                // WaitForEndOfFrame and WaitForFixedUpdate fall here and resume only on a later
                // frame's coroutine step; Unity resumes them at the end of the same frame and
                // after the next FixedUpdate.
                default: { int frame = Time.frameCount; return () => Time.frameCount > frame; }
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        private readonly float end;
        public WaitForSecondsRealtime(float time) { waitTime = time; end = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < end - 0.0001f; } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone;
        public float progress;
        internal Action activate;
        private bool allow = true;
        public bool allowSceneActivation
        {
            get { return allow; }
            set { allow = value; if (value && activate != null) { Action a = activate; activate = null; a(); } }
        }
    }
}
