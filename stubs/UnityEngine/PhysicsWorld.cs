// Stands in for Unity's Physics (gravity, Raycast, SphereCast, CheckSphere and the fixed step the player loop runs),
// RaycastHit, Collision and ContactPoint. Queries test the boxes of enabled colliders on active objects by layer mask
// and, as in Unity 4, hit triggers too.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Bodies (or static boxes) in contact, both ways round, and body boxes inside trigger boxes, as of the last step.
        static HashSet<(Object, Object)> touching = new HashSet<(Object, Object)>();
        static HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();
        const float Skin = 0.01f;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, maxDistance, Live(), c => InMask(c, layerMask), out hitInfo);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }
        // hitInfo.distance is how far the sphere's centre travels before it touches.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, maxDistance, Live(), c => InMask(c, layerMask), out hitInfo);
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            Vector3 min, max;
            foreach (var c in Live())
                if (InMask(c, layerMask) && c.GetBox(out min, out max) && (Clamp(position, min, max) - position).sqrMagnitude <= radius * radius) return true;
            return false;
        }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }
        static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }
        static List<Collider> Live() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList(); }

        // The nearest accepted box that a ray enters within maxDistance; a sphere is cast as a ray at boxes grown by its
        // radius. A ray starting inside a box does not hit it.
        internal static bool Cast(Vector3 o, Vector3 d, float radius, float maxDistance, List<Collider> colliders, Predicate<Collider> accept, out RaycastHit hit)
        {
            hit = new RaycastHit();
            d = d.normalized;
            bool found = false;
            Vector3 min, max;
            foreach (var c in colliders)
            {
                if (!accept(c) || !c.GetBox(out min, out max)) continue;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float lo = min[i] - radius, hi = max[i] + radius;
                    if (d[i] == 0f) { if (o[i] < lo || o[i] > hi) exit = float.NegativeInfinity; continue; }
                    float a = (lo - o[i]) / d[i], b = (hi - o[i]) / d[i];
                    if (Mathf.Min(a, b) > enter) { enter = Mathf.Min(a, b); axis = i; }
                    exit = Mathf.Min(exit, Mathf.Max(a, b));
                }
                if (axis < 0 || enter < 0f || enter > exit || enter > maxDistance || (found && enter >= hit.distance)) continue;
                Vector3 n = Vector3.zero;
                n[axis] = d[axis] > 0f ? -1f : 1f;
                hit = new RaycastHit { point = o + d * enter - n * radius, normal = n, distance = enter, collider = c };
                found = true;
            }
            return found;
        }

        // One fixed step, run by the player loop after FixedUpdate: wheels push, bodies integrate, wheels grip, bodies
        // move; then contacts and triggers send their messages.
        internal static void Simulate(float dt)
        {
            var bodies = Object.FindObjectsOfType<Rigidbody>();
            if (bodies.Length == 0) return;
            var live = Live();
            var wheels = live.OfType<WheelCollider>().ToList();
            foreach (var w in wheels) w.Suspend(live, wheels);
            foreach (var b in bodies) b.StepVelocity(dt);
            foreach (var w in wheels) w.Grip(dt);
            foreach (var b in bodies) b.Move(dt);
            Collide(bodies, live);
            Triggers(Live());
        }

        // Depth of overlap of two boxes along their shallowest axis (negative when apart), and that axis.
        static float Depth(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax, out int axis)
        {
            float depth = float.PositiveInfinity;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float d = Mathf.Min(aMax[i] - bMin[i], bMax[i] - aMin[i]);
                if (d < depth) { depth = d; axis = i; }
            }
            return depth;
        }

        // The box of each live collider that has one, with its body (or null), as it is now.
        static List<(Collider c, Rigidbody body, Vector3 min, Vector3 max)> Boxes(List<Collider> live)
        {
            var list = new List<(Collider, Rigidbody, Vector3, Vector3)>();
            Vector3 min, max;
            foreach (var c in live) if (c.GetBox(out min, out max)) list.Add((c, c.attachedRigidbody, min, max));
            return list;
        }

        // A moving body's solid boxes newly touching another body or a static box: one OnCollisionEnter to each side,
        // with a contact for each pair of boxes, as Unity reports per pair of bodies. Each overlapping box pushes the
        // body out along the shallowest axis and stops its velocity into the box, the highest box first (a runway on the
        // terrain is met before the terrain under it). A contact lasts while within Skin.
        static void Collide(Rigidbody[] bodies, List<Collider> live)
        {
            var solid = Boxes(live).Where(x => !x.c.isTrigger).ToList();
            var now = new HashSet<(Object, Object)>();
            int axis;
            foreach (var b in bodies)
            {
                if (b.isKinematic) continue;
                var own = solid.Where(x => x.body == b).ToList();
                if (own.Count == 0) continue;
                Vector3 shift = Vector3.zero, v = b.velocity, uMin = own[0].min, uMax = own[0].max;
                foreach (var a in own) for (int i = 0; i < 3; i++) { uMin[i] = Mathf.Min(uMin[i], a.min[i]); uMax[i] = Mathf.Max(uMax[i], a.max[i]); }
                var near = solid.Where(o => o.body != b && Depth(uMin, uMax, o.min, o.max, out _) >= -Skin).OrderByDescending(o => o.max.y).ToList();
                var fresh = new Dictionary<Object, List<ContactPoint>>();
                foreach (var a in own)
                {
                    foreach (var o in near)
                    {
                        Vector3 aMin = a.min + shift, aMax = a.max + shift;
                        float depth = Depth(aMin, aMax, o.min, o.max, out axis);
                        if (depth < -Skin) continue;
                        Object other = o.body != null ? (Object)o.body : o.c;
                        bool was = touching.Contains((b, other)) || (now.Contains((b, other)) && !fresh.ContainsKey(other));
                        if (depth <= 0f && !was) continue;
                        now.Add((b, other));
                        now.Add((other, b));
                        if (depth <= 0f) continue;
                        Vector3 n = Vector3.zero;
                        n[axis] = aMin[axis] + aMax[axis] < o.min[axis] + o.max[axis] ? -1f : 1f;
                        if (!was)
                        {
                            if (!fresh.ContainsKey(other)) fresh[other] = new List<ContactPoint>();
                            fresh[other].Add(new ContactPoint { point = Clamp((aMin + aMax) * 0.5f, o.min, o.max), normal = n, thisCollider = a.c, otherCollider = o.c });
                        }
                        shift += n * depth;
                        b.transform.position += n * depth;
                        float into = Vector3.Dot(b.velocity, n);
                        if (into < 0f) b.velocity -= n * into;
                    }
                }
                foreach (var f in fresh)
                {
                    var ob = f.Key as Rigidbody;
                    Vector3 rel = v - (ob != null ? ob.velocity : Vector3.zero);
                    var back = f.Value.Select(c => new ContactPoint { point = c.point, normal = -c.normal, thisCollider = c.otherCollider, otherCollider = c.thisCollider });
                    Enter(b.gameObject, f.Value[0].otherCollider, rel, f.Value.ToArray());
                    Enter(ob != null ? ob.gameObject : f.Value[0].otherCollider.gameObject, f.Value[0].thisCollider, -rel, back.ToArray());
                }
            }
            touching = now;
        }

        static void Enter(GameObject to, Collider other, Vector3 rel, ContactPoint[] contacts)
        {
            to.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = rel, collider = other, contacts = contacts }, SendMessageOptions.DontRequireReceiver);
        }

        // A body's solid box starting or stopping to overlap a trigger box of another: OnTriggerEnter / OnTriggerExit
        // to the trigger's object (with the body's box) and to the body's object (with the trigger). As in Unity 4, a
        // box switched off or deactivated while inside sends no exit.
        static void Triggers(List<Collider> live)
        {
            var boxes = Boxes(live);
            var movers = boxes.Where(x => !x.c.isTrigger && x.body != null).ToList();
            var now = new HashSet<(Collider, Collider)>();
            int axis;
            foreach (var t in boxes)
            {
                if (!t.c.isTrigger) continue;
                foreach (var a in movers)
                {
                    if (a.body == t.body || Depth(a.min, a.max, t.min, t.max, out axis) <= 0f) continue;
                    now.Add((a.c, t.c));
                    if (inside.Contains((a.c, t.c))) continue;
                    t.c.gameObject.SendMessage("OnTriggerEnter", a.c, SendMessageOptions.DontRequireReceiver);
                    a.body.gameObject.SendMessage("OnTriggerEnter", t.c, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach (var p in inside)
            {
                Rigidbody body = p.Item1.attachedRigidbody;
                if (now.Contains(p) || !live.Contains(p.Item1) || !live.Contains(p.Item2) || body == null) continue;
                p.Item2.gameObject.SendMessage("OnTriggerExit", p.Item1, SendMessageOptions.DontRequireReceiver);
                body.gameObject.SendMessage("OnTriggerExit", p.Item2, SendMessageOptions.DontRequireReceiver);
            }
            inside = now;
        }
    }
}
