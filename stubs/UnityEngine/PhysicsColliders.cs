// Stands in for Unity's Collider, BoxCollider and WheelCollider (with WheelHit and WheelFrictionCurve). Boxes are taken
// as world axis-aligned boxes around the turned, scaled box; a wheel is a ray down its suspension.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
                return null;
            }
        }

        // The world axis-aligned box of this collider; false for shapes without one (wheels).
        internal virtual bool GetBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 e = Vector3.Scale(size, t.lossyScale) * 0.5f, c = t.TransformPoint(center), w = Vector3.zero;
            Quaternion q = t.rotation;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero;
                axis[i] = e[i];
                axis = q * axis;
                w += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
            }
            min = c - w;
            max = c + w;
            return true;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float force;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f, suspensionDistance = 0.3f, brakeTorque;
        public WheelFrictionCurve sidewaysFriction;

        WheelHit hit;
        Rigidbody body;
        bool grounded;

        public bool isGrounded { get { return grounded; } }
        public bool GetGroundHit(out WheelHit hit) { hit = this.hit; return grounded; }

        // Casts from the wheel's centre down its suspension (radius + suspensionDistance) at other bodies' solid boxes.
        // When grounded a damped spring along the ground normal holds the body up: it bears the body's weight shared
        // by its wheels at about 0.11 m of compression, and is softened where the body feels light at the wheel.
        internal void Suspend(List<Collider> live, List<WheelCollider> wheels)
        {
            body = attachedRigidbody;
            RaycastHit h = new RaycastHit();
            Vector3 p = transform.position;
            grounded = body != null && Physics.Cast(p, -transform.up, 0f, radius + suspensionDistance, live, c => !c.isTrigger && c.attachedRigidbody != body, out h);
            hit = grounded ? new WheelHit { collider = h.collider, point = h.point, normal = h.normal } : new WheelHit();
            if (!grounded || body.isKinematic) return;
            Vector3 n = h.normal, r = p - body.transform.position;
            float felt = 1f / (1f / body.mass + Vector3.Dot(Vector3.Cross(body.InverseInertia(Vector3.Cross(r, n)), r), n)), w = 9.4f;
            float share = Mathf.Min(body.mass / wheels.Count(x => x.attachedRigidbody == body), 4f * felt);
            float compression = radius + suspensionDistance - h.distance, rate = -Vector3.Dot(body.GetPointVelocity(p), n);
            hit.force = Mathf.Max(0f, share * w * w * compression + 2f * felt * w * rate);
            body.AddForceAtPosition(n * hit.force, p);
        }

        // After the forces: a wheel sunk deeper than its radius lifts the body out and stops its motion into the ground;
        // a grounded wheel takes away the body's sideways velocity, and its brake slows the body along the wheel's
        // heading (brakeTorque / radius as a force on the body's mass) without turning it back.
        internal void Grip(float dt)
        {
            if (!grounded || body.isKinematic) return;
            Vector3 n = hit.normal;
            float sunk = radius - Vector3.Dot(transform.position - hit.point, n), into = Vector3.Dot(body.velocity, n);
            if (sunk > 0f) body.transform.position += n * sunk;
            if (sunk > 0f && into < 0f) body.velocity -= n * into;
            Vector3 side = Vector3.ProjectOnPlane(transform.right, n).normalized, ahead = Vector3.ProjectOnPlane(transform.forward, n).normalized;
            body.velocity -= side * Vector3.Dot(body.velocity, side);
            float v = Vector3.Dot(body.velocity, ahead);
            body.velocity -= ahead * (Mathf.Sign(v) * Mathf.Min(Mathf.Abs(v), brakeTorque / (radius * body.mass) * dt));
        }
    }
}
