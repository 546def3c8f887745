// Stands in for NGUI's UIButton and UISlider (the game also uses UISlider for its on/off toggles).
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

// Its value stays within 0..1, as NGUI keeps it.
public class UISlider : MonoBehaviour
{
    float current;
    public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
}
