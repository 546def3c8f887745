// Stands in for UnityEngine.Object: names, destruction (a destroyed object equals null), cloning and finding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName = "";
        internal bool destroyed;
        internal bool keepOnLoad;

        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : (object)a == b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }

        // Takes effect at the end of the frame (or after delay seconds of scaled time).
        public static void Destroy(Object obj, float delay = 0f) { if (obj) EngineHost.QueueDestroy(obj, Time.time + delay); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks any GameObject, root or child, where Unity keeps only root objects and logs a
            // warning for a child.
            if (go) go.keepOnLoad = true;
        }

        // Components on active objects, found by walking the active trees from their roots.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var g in EngineHost.objects) if (g.transform.parentT == null) Collect(g.transform, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeSelfValue) return;
            // Only components are gathered, so asking for GameObject gives an empty array, where
            // Unity's FindObjectsOfType finds active GameObjects too.
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (var c in t.children) Collect(c, found);
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        // Clones the GameObject tree of original with its components; references into the tree point at the clones.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var comp = original as Component;
            var src = comp != null ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            EngineHost.Activate(map.Values.OfType<GameObject>(), false);
            return comp != null ? map[comp] : copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            var t = go.transform;
            t.parentT = parent;
            if (parent != null) parent.children.Add(t);
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponentUnawoken(c.GetType());
            foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Copies every instance field, private or not and serialized or not, and shares any
            // other reference it holds, such as a list. Unity's Instantiate copies only serialized
            // fields and copies serialized lists and classes by value.
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour)) continue;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        var arr = (Array)a.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object e && map.TryGetValue(e, out var m)) arr.SetValue(m, i);
                        v = arr;
                    }
                    f.SetValue(to, v);
                }
            }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
}
