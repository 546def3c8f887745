using UnityEngine;

/// <summary>
/// A wing that turns about its hinge by one of the controller's inputs. A positive deflection tips
/// the leading edge up, so it raises this surface's lift; reverse flips it (e.g. one aileron).
/// </summary>
public class ControlSurface : Wing {
    public enum ControlInput { Pitch, Roll, Yaw, Flaps }

    public ControlInput controlInput;
    public Vector3 rotationAxis = Vector3.right;
    public float maxDeflectionAngle = 20f;
    public bool reverse;

    // Set to the controller's semiSimModeMultiplier in semi-simulation mode.
    [HideInInspector]
    public float semiSimModeMultiplier = 1f;

    private bool disregardInput;
    private Quaternion startLocalRotation;

    void Awake ()
    {
        startLocalRotation = transform.localRotation;
    }

    public void SetDisregardInput (bool disregard)
    {
        disregardInput = disregard;
    }

    protected override Vector3 CalculateForce ()
    {
        float input = 0f;
        if (!disregardInput)
        {
            if (controlInput == ControlInput.Pitch) input = aircraftController.pitchInput;
            else if (controlInput == ControlInput.Roll) input = aircraftController.rollInput;
            else if (controlInput == ControlInput.Yaw) input = aircraftController.yawInput;
            else input = aircraftController.flapsInput;
        }
        float deflection = input * maxDeflectionAngle * semiSimModeMultiplier * (reverse ? -1f : 1f);
        // A positive turn about the right axis tips the leading edge down, hence the minus.
        transform.localRotation = startLocalRotation * Quaternion.AngleAxis(-deflection , rotationAxis);
        return base.CalculateForce();
    }
}
