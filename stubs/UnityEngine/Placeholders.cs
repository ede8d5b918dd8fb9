// Stand-in for what the scene and the prefabs would have wired: blank placeholder objects. A script added to a
// placeholder gets each null public field of a Unity object type filled with a blank object named after the field
// (arrays: a fixed number of blank elements, element i named "field,i" as the game names what it numbers; lists:
// empty, as Unity's serializer leaves them), and Instantiate
// copies the serialized fields of a copied object's scripts, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        /// <summary>How many blank elements a wired array of objects gets; an array of assets (sprites, clips,
        /// textures) gets as many as Resources.LoadAll gives.</summary>
        public const int ArraySize = 16;
        private const int MaxDepth = 12;

        /// <summary>A blank placeholder object at the top of the scene.</summary>
        public static GameObject Blank(string name)
        {
            return new GameObject(name) { placeholder = true };
        }
        internal static Transform Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name, false) { placeholder = true };
            go.transform.parentTransform = parent;
            parent.children.Add(go.transform);
            return go.transform;
        }

        private static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                        yield return f;
        }

        /// <summary>Fills each null public field of a Unity object type, as a scene would have wired it.</summary>
        internal static void Fill(Component c)
        {
            int depth = 0;
            for (Transform t = c.transform; t != null; t = t.parent) depth++;
            foreach (FieldInfo f in Serialized(c.GetType()))
            {
                if (!f.IsPublic || f.GetValue(c) != null) continue;
                Type ft = f.FieldType;
                if (Above(c.transform, ft.IsArray ? ft.GetElementType() : ft)) continue;
                if (ft.IsArray && IsWired(ft.GetElementType()))
                {
                    bool asset = !typeof(Component).IsAssignableFrom(ft.GetElementType()) && ft.GetElementType() != typeof(GameObject);
                    Array array = Array.CreateInstance(ft.GetElementType(), depth > MaxDepth ? 0 : asset ? Resources.LoadAllCount : ArraySize);
                    for (int i = 0; i < array.Length; i++) array.SetValue(Make(ft.GetElementType(), c.transform, f.Name + "," + i), i);
                    f.SetValue(c, array);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsWired(ft.GetGenericArguments()[0]))
                    f.SetValue(c, Activator.CreateInstance(ft));
                else if (IsWired(ft) && depth <= MaxDepth)
                    f.SetValue(c, Make(ft, c.transform, f.Name));
            }
        }
        private static bool Above(Transform t, Type type)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(type)) return false;
            for (; t != null; t = t.parent) if (t.gameObject.components.Any(type.IsInstanceOfType)) return true;
            return false;
        }
        private static bool IsWired(Type t) { return typeof(Object).IsAssignableFrom(t) && !t.IsAbstract; }
        private static Object Make(Type type, Transform parent, string name)
        {
            if (type == typeof(GameObject)) return Child(parent, name).gameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(parent, name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Child(parent, name).gameObject;
                return go.GetComponent(type);
            }
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        /// <summary>Copies the serialized fields of a script into its copy, as Instantiate does.</summary>
        internal static void CopySerialized(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serialized(from.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(from);
                if (v == null) { if (!ft.IsValueType) f.SetValue(to, null); continue; }
                if (IsPlain(ft)) f.SetValue(to, Remap(v, map));
                else if (v.GetType().GetMethod("CopyTo", BindingFlags.Instance | BindingFlags.NonPublic) is MethodInfo copyTo && f.GetValue(to) != null)
                    copyTo.Invoke(v, new object[] { f.GetValue(to), (Func<Delegate, Delegate>)(d => Rebind(d, map)) });
                else if (ft.IsArray && IsPlain(ft.GetElementType()))
                {
                    Array src = (Array)v, dst = Array.CreateInstance(ft.GetElementType(), src.Length);
                    for (int i = 0; i < src.Length; i++) dst.SetValue(Remap(src.GetValue(i), map), i);
                    f.SetValue(to, dst);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsPlain(ft.GetGenericArguments()[0]))
                {
                    IList dst = (IList)Activator.CreateInstance(ft);
                    foreach (object e in (IList)v) dst.Add(Remap(e, map));
                    f.SetValue(to, dst);
                }
            }
        }
        /// <summary>A listener that calls into the copied objects, pointed at their copies (a lambda: its closure
        /// copied with them); none for a listener that calls elsewhere.</summary>
        private static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            object target = d.Target;
            if (target == null) return null;
            if (map.TryGetValue(target, out object copy)) return Delegate.CreateDelegate(d.GetType(), copy, d.Method);
            if (target is Object) return null;
            object closure = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            bool bound = false;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object v = f.GetValue(target);
                if (v != null && map.TryGetValue(v, out object c)) { f.SetValue(closure, c); bound = true; }
            }
            return bound ? Delegate.CreateDelegate(d.GetType(), closure, d.Method) : null;
        }
        private static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Namespace == typeof(Vector3).Namespace;
        }
        private static object Remap(object v, Dictionary<object, object> map)
        {
            return v != null && map.TryGetValue(v, out object copy) ? copy : v;
        }
    }
}
