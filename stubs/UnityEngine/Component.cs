// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject and the scripts' base.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public Light light { get { return go.light; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            go.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        // Turning a behaviour of an awake, active object on or off sends OnEnable / OnDisable.
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                var b = this as MonoBehaviour;
                if (b != null && b.awoken && !destroyed && go.activeInHierarchy) b.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void print(object message) { Debug.Log(message); }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
            return methods[(type, name)] = m;
        }

        internal bool Has(string message) { return Find(GetType(), message) != null; }

        // Calls the named method (public or private), with the argument if it takes one; exceptions are logged as Unity does.
        internal bool Send(string message, object arg = null)
        {
            var m = Find(GetType(), message);
            if (m == null) return false;
            // A message method that returns IEnumerator is only called here, so its body never
            // runs; Unity starts it as a coroutine.
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e)
            {
                var x = e.InnerException;
                // Only the first stack frame reaches the log; Unity's console keeps the whole
                // trace.
                EngineHost.Log(x.GetType().Name + " in " + GetType().Name + "." + message + ": " + x.Message + " " + x.StackTrace?.Split('\n')[0].Trim());
            }
            return true;
        }
    }
}
