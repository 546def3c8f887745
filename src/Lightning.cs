/*
 * Flashes a light at random moments while switched on: NoRunwayLightsLevelLighning starts or stops
 * it and schedules the first flash, and each Update turns the light on once that time is reached
 * and off after flashDuration.
 */
using UnityEngine;

/// <summary>
/// Lightning for the dark night level: while on, the light flashes for a moment at random
/// intervals.
/// </summary>
public class Lightning : MonoBehaviour {
    public Light lightningLight;
    public float minFlashInterval = 2f;
    public float maxFlashInterval = 8f;
    public float flashDuration = 0.15f;

    private bool lightningOn;
    private float nextFlashTime;
    private float flashEndTime;

    public void NoRunwayLightsLevelLighning (bool on)
    {
        lightningOn = on;
        // The light starts dark whether switching on or off, and the first flash comes one random
        // interval after the call.
        lightningLight.enabled = false;
        nextFlashTime = Time.time + Random.Range(minFlashInterval , maxFlashInterval);
    }

    void Update ()
    {
        if (!lightningOn) return;
        if (Time.time >= nextFlashTime)
        {
            lightningLight.enabled = true;
            flashEndTime = Time.time + flashDuration;
            // The interval counts from the flash's start, so with the defaults flashes begin 2 to
            // 8 seconds apart, including the 0.15 s flash.
            nextFlashTime = Time.time + Random.Range(minFlashInterval , maxFlashInterval);
        }
        else if (Time.time >= flashEndTime) lightningLight.enabled = false;
    }
}
