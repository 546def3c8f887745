// Stands in for NGUI's UILocalize: while enabled, the UILabel on its object shows Localization's text for key.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key = "";

    void OnEnable()
    {
        Apply();
    }

    // Sets the label's text from the current language; an empty key leaves the label as it is.
    public void Apply()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
    }
}
