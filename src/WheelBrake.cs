using UnityEngine;

/// <summary>
/// Sits beside a WheelCollider and brakes it with BrakeTorque scaled by the controller's
/// brackingFactor (0 released .. 1 full). Level scripts change BrakeTorque; ResetBrakeTorque puts
/// the scene's value back.
/// </summary>
public class WheelBrake : MonoBehaviour {
    public AircraftController aircraftController;
    public float BrakeTorque;

    private float startBrakeTorque;
    private WheelCollider wheel;

    void Awake ()
    {
        startBrakeTorque = BrakeTorque;
        wheel = GetComponent<WheelCollider>();
    }

    public void ResetBrakeTorque ()
    {
        BrakeTorque = startBrakeTorque;
    }

    void FixedUpdate ()
    {
        wheel.brakeTorque = BrakeTorque * aircraftController.brackingFactor;
    }
}
