/*
 * Computes a PID output for each error sample. The integral and previous error persist between
 * calls, so each instance serves one control loop.
 */
using UnityEngine;

public class PID : MonoBehaviour {
	public string name;

	public float Kp=1.0f, Ki=0.0f, Kd=0.1f;
    private float P = 0.0f, I = 0.0f, D = 0.0f;
	private float prevError;

	public float GetOutput(float currentError, float deltaTime) {
        this.P = currentError;
        this.I = I + P * deltaTime;
        // deltaTime must be non-zero.
        this.D = (P - prevError) / deltaTime;
        prevError=currentError;
        return this.P * Kp + this.I * Ki + this.D * Kd;
	}
}
