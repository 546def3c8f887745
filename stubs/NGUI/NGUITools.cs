// Stands in for NGUI's NGUITools helper: only SetActive, which the game uses to show and hide objects.
using UnityEngine;

public static class NGUITools
{
    // Switches the object on or off; a missing object is ignored.
    public static void SetActive(GameObject go, bool state)
    {
        if (go) go.SetActive(state);
    }
}
