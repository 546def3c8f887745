// Stands in for the Android vibration plugin: the device has a vibrator; Vibrate and Cancel are logged.
using UnityEngine;

public static class VibrationManager
{
    public static bool HasVibrator() { return true; }

    public static void Vibrate(long[] pattern, int repeat, int unused)
    {
        EngineHost.Log("VibrationManager.Vibrate " + string.Join(",", pattern) + " repeat " + repeat);
    }

    public static void Cancel()
    {
        EngineHost.Log("VibrationManager.Cancel");
    }
}
