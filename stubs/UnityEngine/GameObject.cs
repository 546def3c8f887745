// Stands in for UnityEngine.GameObject: a named, layered, tagged holder of components in a transform tree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and reports an error otherwise.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponentUnawoken(typeof(Transform));
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { var p = transform.parentT; return activeSelfValue && !destroyed && (p == null || p.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// An undefined tag simply gives false here; Unity's CompareTag throws for a tag that is
        /// not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        // Sends Awake/OnEnable or OnDisable to the behaviours whose object changes its active state.
        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            var tree = transform.Tree().Select(t => t.gameObject).ToList();
            var before = tree.Select(g => g.activeInHierarchy).ToList();
            activeSelfValue = value;
            for (int i = 0; i < tree.Count; i++)
                if (tree[i].activeInHierarchy != before[i])
                {
                    if (value) EngineHost.Activate(new[] { tree[i] }, true);
                    else foreach (var b in tree[i].Behaviours()) if (b.enabled && b.awoken) b.Send("OnDisable");
                }
        }

        internal IEnumerable<MonoBehaviour> Behaviours() { return components.OfType<MonoBehaviour>().ToArray(); }

        internal Component AddComponentUnawoken(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b) EngineHost.behaviours.Add(b);
            return c;
        }
        public Component AddComponent(Type type)
        {
            var c = AddComponentUnawoken(type);
            if (c is MonoBehaviour b && activeInHierarchy) EngineHost.Wake(b);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        // Reaches every behaviour of an active object, enabled or not, as Unity's does.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy) foreach (var b in Behaviours()) received |= b.Send(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                EngineHost.Log("SendMessage " + methodName + " has no receiver!");
        }
    }
}
