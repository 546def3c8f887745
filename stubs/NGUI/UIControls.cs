// Stands in for NGUI's UIButton and UISlider (the game also uses UISlider for its on/off toggles).
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

public class UISlider : MonoBehaviour
{
    public float value;
}
