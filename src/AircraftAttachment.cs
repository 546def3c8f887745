using UnityEngine;

/// <summary>
/// A part of the aircraft that works out its own force and, while it contributes, adds it to the
/// aircraft's rigidbody at its own position each fixed step. Arcade mode stops the contribution
/// of every part; the force is still worked out.
/// </summary>
public class AircraftAttachment : MonoBehaviour {
    public AircraftController aircraftController;
    public Rigidbody aircraftRigidbody;

    protected bool contributeForce = true;

    public void SetContributeForce (bool contribute)
    {
        contributeForce = contribute;
    }

    protected void FixedUpdate ()
    {
        Vector3 force = CalculateForce();
        if (contributeForce) aircraftRigidbody.AddForceAtPosition(force , transform.position , ForceMode.Force);
    }

    // The world force of this part for the current fixed step.
    protected virtual Vector3 CalculateForce ()
    {
        return Vector3.zero;
    }
}
