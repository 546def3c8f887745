using UnityEngine;

/// <summary>
/// A lifting surface. Its chord runs along its forward axis and its lift along its up axis.
/// </summary>
public class Wing : AircraftAttachment {
    public Aerofoil aerofoil;
    public float area = 1f;

    const float airDensity = 1.29f;

    /// <summary>
    /// Degrees between the chord and the airflow at the wing, in the wing's up/forward plane;
    /// positive when the air comes from below. Flying level with the nose 5° up gives 5.
    /// </summary>
    public float AngleOfAttack
    {
        get
        {
            Vector3 localVelocity = transform.InverseTransformDirection(aircraftRigidbody.GetPointVelocity(transform.position));
            if (localVelocity.y == 0f && localVelocity.z == 0f) return 0f;
            return Mathf.Atan2(-localVelocity.y , localVelocity.z) * Mathf.Rad2Deg;
        }
    }

    protected override Vector3 CalculateForce ()
    {
        // Spanwise flow makes neither lift nor drag, so only the part in the up/forward plane counts.
        Vector3 velocity = Vector3.ProjectOnPlane(aircraftRigidbody.GetPointVelocity(transform.position) , transform.right);
        float speed = velocity.magnitude;
        if (speed < 1e-3f) return Vector3.zero;
        float aoa = AngleOfAttack;
        float dynamicPressure = 0.5f * airDensity * speed * speed * area;
        // Lift is square to the flow on the wing's up side (for positive CL); drag is against the flow.
        Vector3 liftDirection = Vector3.Cross(velocity , transform.right) / speed;
        return (aerofoil.CL.Evaluate(aoa) * liftDirection - aerofoil.CD.Evaluate(aoa) * velocity / speed) * dynamicPressure;
    }
}
