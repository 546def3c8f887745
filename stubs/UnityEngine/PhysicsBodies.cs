// Stands in for Unity's Rigidbody (with ForceMode and RigidbodyInterpolation): a body that sums forces and torques
// and integrates them with gravity, drag and its inertia tensor each fixed step. Its centre of mass is its position.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }
    public enum RigidbodyInterpolation { Interpolate = 1 }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic;
        public RigidbodyInterpolation interpolation;

        // Per second (accelerations) and at once (velocity changes), gathered until the next fixed step.
        Vector3 accel, dv, angAccel, dw;
        Vector3 tensor;
        bool tensorSet;

        // Unless set, from the mass spread over the body's boxes by volume, about its position, in its own axes; worked
        // out on first use.
        public Vector3 inertiaTensor
        {
            get
            {
                if (tensorSet) return tensor;
                Vector3 sum = Vector3.zero;
                float volume = 0f;
                foreach (var tr in transform.Tree())
                foreach (var c in tr.GetComponents<BoxCollider>())
                {
                    if (c.isTrigger || c.attachedRigidbody != this) continue;
                    Vector3 s = Vector3.Scale(c.size, c.transform.lossyScale), d = transform.InverseTransformDirection(c.transform.TransformPoint(c.center) - transform.position);
                    float v = Mathf.Abs(s.x * s.y * s.z);
                    volume += v;
                    sum += v * (new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) / 12f
                        + new Vector3(d.y * d.y + d.z * d.z, d.x * d.x + d.z * d.z, d.x * d.x + d.y * d.y));
                }
                return inertiaTensor = volume > 0f ? sum * (mass / volume) : Vector3.one;
            }
            set { tensor = value; tensorSet = true; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) accel += force; else dv += force;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) torque = InverseInertia(torque);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angAccel += torque; else dw += torque;
        }

        // The force at a point also turns the body about its centre.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // A world torque (or angular momentum) turned into angular acceleration (or velocity) through the tensor.
        internal Vector3 InverseInertia(Vector3 torque)
        {
            Quaternion r = transform.rotation;
            Vector3 l = Quaternion.Inverse(r) * torque, i = inertiaTensor;
            return r * new Vector3(i.x > 0f ? l.x / i.x : 0f, i.y > 0f ? l.y / i.y : 0f, i.z > 0f ? l.z / i.z : 0f);
        }

        public Vector3 GetPointVelocity(Vector3 point) { return velocity + Vector3.Cross(angularVelocity, point - transform.position); }

        // Velocities from the gathered forces, gravity and drag (v *= 1 / (1 + drag * dt)); angular speed is capped
        // at Unity's default of 7 rad/s.
        internal void StepVelocity(float dt)
        {
            if (!isKinematic)
            {
                velocity = (velocity + (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt + dv) / (1f + drag * dt);
                angularVelocity = Vector3.ClampMagnitude((angularVelocity + angAccel * dt + dw) / (1f + angularDrag * dt), 7f);
            }
            accel = dv = angAccel = dw = Vector3.zero;
        }

        internal void Move(float dt)
        {
            if (isKinematic) return;
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }
}
