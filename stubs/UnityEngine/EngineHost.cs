// Stands in for the engine's player loop and scene loading: the host registers scene builders and steps frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame lasts exactly this long; Unity's frame time varies with the device and load.
        /// </summary>
        public const float FrameTime = 0.02f;
        public static readonly List<string> Logs = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(Object obj, double time)> doomed = new List<(Object, double)>();
        static List<Action> nextFrame = new List<Action>();
        static string pendingLevel;
        static bool building;
        static double fixedClock;

        public static void Log(string line) { Console.WriteLine(line); Logs.Add(line); }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        internal static void RequestLoad(string name) { pendingLevel = name; }
        internal static void NextFrame(Action a) { nextFrame.Add(a); }

        // Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes its active objects.
        public static void LoadScene(string name)
        {
            // An unregistered name throws here; Unity only logs an error and stays in the current
            // scene.
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("No scene registered as " + name);
            pendingLevel = null;
            foreach (var g in objects.ToArray()) if (!g.transform.root.gameObject.keepOnLoad) DestroyNow(g);
            Application.loadedLevelName = name;
            Time.timeSinceLevelLoad = 0;
            building = true;
            try { build(); } finally { building = false; }
            Activate(objects, false);
        }

        // Wakes the not yet awoken behaviours of the given active objects (Awake, then OnEnable if enabled);
        // with enable set, awoken enabled ones get OnEnable (the object was switched on).
        internal static void Activate(IEnumerable<GameObject> list, bool enable)
        {
            if (building) return;
            foreach (var g in list.ToList())
                foreach (var b in g.Behaviours())
                    if (!b.destroyed && g.activeInHierarchy)
                    {
                        if (!b.awoken) Wake(b);
                        else if (enable && b.enabled) b.Send("OnEnable");
                    }
        }
        internal static void Wake(MonoBehaviour b)
        {
            if (building || b.awoken) return;
            b.awoken = true;
            b.Send("Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) b.Send("OnEnable");
        }

        // Awake, enabled behaviours on active objects, checked as the loop reaches each one.
        static IEnumerable<MonoBehaviour> Live()
        {
            return behaviours.ToArray().Where(b => b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy);
        }
        static void SendAll(string message)
        {
            foreach (var b in Live()) if (b.started && b.Has(message)) b.Send(message);
        }

        public static void Frame()
        {
            var calls = nextFrame;
            nextFrame = new List<Action>();
            foreach (var a in calls) a();
            Time.Advance(FrameTime);
            foreach (var b in Live()) if (!b.started) { b.started = true; b.Send("Start"); }
            float step = Time.fixedDeltaTime, dt = Time.deltaTime;
            fixedClock += dt;
            while (fixedClock >= step - 1e-5)
            {
                fixedClock -= step;
                Time.deltaTime = step;
                SendAll("FixedUpdate");
                Physics.Simulate(step);
            }
            Time.deltaTime = dt;
            SendAll("Update");
            SendAll("LateUpdate");
            // OnGUI runs once a frame here; Unity calls it at least twice a frame, for layout and
            // for repaint, and again for each input event.
            foreach (var b in Live()) if (b.started && b.Has("OnGUI")) { GUI.Begin(); b.Send("OnGUI"); }
            GUI.EndFrame();
            Input.EndFrame();
            foreach (var d in doomed.Where(d => d.time <= Time.time + 1e-6).ToList()) { doomed.Remove(d); DestroyNow(d.obj); }
            if (pendingLevel != null) LoadScene(pendingLevel);
        }

        public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); n > 0; n--) Frame(); }

        public static void Pause(bool paused) { foreach (var b in Live()) b.Send("OnApplicationPause", paused); }

        internal static void QueueDestroy(Object obj, double time) { doomed.Add((obj, time)); }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (var t in g.transform.Tree().Reverse().ToList())
                {
                    var tg = t.gameObject;
                    foreach (var c in tg.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                    tg.transform.destroyed = tg.destroyed = true;
                    objects.Remove(tg);
                }
                g.transform.parent?.children.Remove(g.transform);
                return;
            }
            var comp = (Component)obj;
            if (comp is Transform) { DestroyNow(comp.gameObject); return; }
            if (comp is MonoBehaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) b.Send("OnDisable");
                b.Send("OnDestroy");
            }
            comp.destroyed = true;
            comp.gameObject.components.Remove(comp);
            if (comp is MonoBehaviour) behaviours.Remove((MonoBehaviour)comp);
        }

        // For tests: destroys everything (without messages) and resets the engine's static state; builders stay registered.
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
            nextFrame.Clear();
            pendingLevel = null;
            fixedClock = 0;
            Logs.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            GUI.Reset();
            Social.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            HZIncentivizedAd.Reset();
            HZInterstitialAd.Reset();
            AndroidInAppPurchaseManager.Reset();
            Localization.Reset();
        }
    }
}
