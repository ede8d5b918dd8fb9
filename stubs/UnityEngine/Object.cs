// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// a plain hierarchy of named objects with components, driven by Engine's frame loop. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject keeps its components in a list whose first entry is its transform. Changes
    /// of activity, added or removed components and destruction are reported to Engine, and a
    /// destroyed object compares equal to null. Instantiate copies a whole tree and records each
    /// original beside its copy. Placeholders then copies the script fields through that record, so
    /// references inside the copy point at the copy.
    /// </summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        /// <summary>
        /// Gives the bare name, while Unity's ToString also appends the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
        /// <summary>
        /// worldPositionStays is ignored, and the copy is always parented as with SetParent(parent,
        /// false).
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent); }
        /// <summary>
        /// The rotation is ignored, and only a GameObject copy is moved. Unity applies the rotation
        /// and also moves the object of a copied component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Clone(original, null);
            if (copy is GameObject go) go.transform.position = position;
            return copy;
        }
        /// <summary>
        /// As above, the rotation is ignored and a copied component's object keeps its position.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Clone(original, parent);
            if (copy is GameObject go) go.transform.position = position;
            return copy;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation); }

        private static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject go) return go.CloneTree(parent);
            if (original is Component c) return c.gameObject.CloneTree(parent).GetComponent(c.GetType());
            return original.ShallowCopy();
        }
        internal virtual Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>As in Unity, the object goes at the end of the frame (or after t seconds), not at once.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.After(t, () => Destroy(obj));
            else Engine.DestroyLater(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            // A Transform takes its whole GameObject with it here, whereas Unity refuses to
            // destroy a Transform.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform tr) tr.gameObject.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
        /// <summary>
        /// Here a child marks the root of its tree to be kept. Unity applies this only to root
        /// objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
        /// <summary>
        /// Only components are searched, so asking for GameObject gives an empty array, unlike
        /// Unity, which returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Component>(true))
                .Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal bool keepOnLoad;
        /// <summary>A blank placeholder: where the scene or a prefab would have held a child or a component,
        /// asking for it makes it.</summary>
        public bool placeholder;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity gives a plain Transform to
            // objects not made for UI.
            RectTransform tr = new RectTransform();
            tr.Attach(this);
            components.Add(tr);
            if (register) Engine.AddRoot(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (destroyed || active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (placeholder) Placeholders.Fill(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            // A placeholder makes a missing component on request, whereas Unity's GetComponent
            // gives null for a component that isn't attached.
            if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return AddComponent(type);
            return null;
        }
        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren<Component>(false).Where(type.IsInstanceOfType).ToArray();
        }
        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Collect(found, includeInactive);
        }
        /// <summary>
        /// Inactive objects are searched too, while Unity's GetComponentInParent skips them by
        /// default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.Roots())
            {
                Transform found = root.transform.name == name ? root.transform : root.transform.FindDeep(name);
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Transform || !components.Contains(c)) return;
            Engine.Removed(c, activeInHierarchy);
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy) Engine.Deactivate(this);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToArray()) { Engine.Removed(c, false); c.destroyed = true; }
            if (transform.parent != null) transform.parent.children.Remove(transform);
            else Engine.RemoveRoot(this);
            destroyed = true;
        }

        internal GameObject CloneTree(Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(map);
            if (parent != null) copy.transform.SetParent(parent, false);
            else Engine.AddRoot(copy);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) Placeholders.CopySerialized(c, (Component)pair.Value, map);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return copy;
        }
        private GameObject CopyTree(Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(name, false) { active = active, placeholder = placeholder, tag = tag, layer = layer };
            map[this] = copy;
            Transform tr = copy.transform;
            transform.CopyTo(tr);
            map[transform] = tr;
            foreach (Component c in components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
            {
                GameObject cg = child.gameObject.CopyTree(map);
                cg.transform.parentTransform = tr;
                tr.children.Add(cg.transform);
            }
            foreach (Component cc in copy.components.Skip(1)) Engine.Added(cc, false);
            return copy;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        private GameObject owner;
        internal void Attach(GameObject go) { owner = go; }
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return owner.tag == t; }
        /// <summary>
        /// The options are ignored. With RequireReceiver, Unity logs an error when nothing receives
        /// the message.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.Call(this, methodName); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Engine.Timer> invokes = new List<Engine.Timer>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.Runs(routine)) c.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.Method == methodName) c.Stop();
        }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) { invokes.Add(Engine.After(time, () => Engine.Call(this, methodName), methodName)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(Engine.After(time, () => Engine.Call(this, methodName), methodName, repeatRate));
        }
        public void CancelInvoke() { foreach (Engine.Timer t in invokes) t.cancelled = true; invokes.Clear(); }
        public void CancelInvoke(string methodName)
        {
            foreach (Engine.Timer t in invokes.Where(t => t.method == methodName)) t.cancelled = true;
            invokes.RemoveAll(t => t.method == methodName);
        }
        public bool IsInvoking(string methodName) { return invokes.Any(t => t.method == methodName && !t.cancelled && !t.done); }
        public bool IsInvoking() { return invokes.Any(t => !t.cancelled && !t.done); }
    }
}
