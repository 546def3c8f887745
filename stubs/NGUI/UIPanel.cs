// Stands in for NGUI's UIPanel: the screens fade by its alpha; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;

    // Redraws the panel's widgets in NGUI; nothing to redraw here.
    public void Refresh() { }
}
