using UnityEngine;

/// <summary>
/// Pushes along its forward axis. Its RPM (0..1) follows the controller's engineThrust while
/// running and runs down to zero when off; a disabled engine stops at once.
/// </summary>
public class Engine : AircraftAttachment {
    public enum EngineState { Off, Running }

    public float maxThrust;
    // RPM change per second: 0.5 takes an idle engine to full power in two seconds.
    public float rpmChangeSpeed = 0.5f;

    public EngineState CurrentEngineState { get; set; }

    private float currentRPM;

    // The world force of this engine: forward × maxThrust × RPM.
    public Vector3 Thrust
    {
        get { return transform.forward * maxThrust * currentRPM; }
    }

    public void UpdateEngineState (EngineState engineState)
    {
        CurrentEngineState = engineState;
    }

    public void ResetCurrentRPM ()
    {
        currentRPM = 0f;
    }

    void OnDisable ()
    {
        currentRPM = 0f;
    }

    protected override Vector3 CalculateForce ()
    {
        float targetRPM = CurrentEngineState == EngineState.Running ? aircraftController.engineThrust : 0f;
        currentRPM = Mathf.MoveTowards(currentRPM , targetRPM , rpmChangeSpeed * Time.fixedDeltaTime);
        return Thrust;
    }
}
