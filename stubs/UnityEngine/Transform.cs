// Stand-in for UnityEngine's Transform and RectTransform: parent, ordered children, names, local values (and the frame
// its turn was last set in, by which a host tells what shakes).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a tree of parent links and ordered child lists; reparenting moves a transform between
    /// child lists or the engine's roots, and activates or deactivates its object when its active
    /// state flips.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Quaternion turn = Quaternion.identity;
        public Quaternion localRotation { get { return turn; } set { turn = value; turnedFrame = Time.frameCount; } }
        public int turnedFrame { get; private set; }

        internal virtual void CopyTo(Transform t)
        {
            t.localPosition = localPosition;
            t.localScale = localScale;
            t.localRotation = localRotation;
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount { get { return children.Count; } }
        public Vector3 position
        {
            // The world position here only adds up parent positions, unlike Unity, which also
            // applies the parents' rotation and scale.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }
        public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Gives the local turn, unlike Unity, whose rotation combines the turns of all parents.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public void Rotate(Vector3 eulers) { localRotation = Quaternion.Euler(localRotation.eulerAngles + eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Translate(Vector3 v) { localPosition += v; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.RemoveRoot(go);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.AddRoot(go);
            if (worldPositionStays) position = world;
            bool now = go.activeInHierarchy;
            if (!was && now) Engine.Activate(go);
            else if (was && !now) Engine.Deactivate(go);
        }

        public void DetachChildren() { foreach (Transform child in children.ToList()) child.SetParent(null); }

        public Transform GetChild(int index)
        {
            if (index < children.Count) return children[index];
            // On a placeholder, an index past the end makes blank children up to it; Unity throws
            // for any index out of range.
            if (gameObject.placeholder && index >= 0)
            {
                while (children.Count <= index) Placeholders.Child(this, gameObject.name + "," + children.Count);
                return children[index];
            }
            throw new UnityException("Transform child out of bounds");
        }
        /// <summary>Finds a child by name or by a path of names ("a/b"); on a placeholder, makes what is asked for.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    // Unity returns null for a missing child; on a placeholder this stub makes the
                    // child instead.
                    if (!t.gameObject.placeholder) return null;
                    next = Placeholders.Child(t, part);
                }
                t = next;
            }
            return t;
        }
        internal Transform FindDeep(string n)
        {
            foreach (Transform c in children)
            {
                if (c.name == n) return c;
                Transform d = c.FindDeep(n);
                if (d != null) return d;
            }
            return null;
        }

        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            RectTransform r = (RectTransform)t;
            r.sizeDelta = sizeDelta; r.pivot = pivot;
        }
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }

    public class RectOffset
    {
        public int left, top;
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
