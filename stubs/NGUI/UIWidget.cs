// Stands in for NGUI's widgets (UIWidget with UISprite and UILabel): plain holders of what the game sets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    // One side of a widget anchored to its parent: a relative point of the parent plus a pixel offset.
    public class AnchorPoint
    {
        public float relative, absolute;

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = absolute;
        }
    }

    public float alpha = 1f;
    public int width = 100;
    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint();
}

public class UISprite : UIWidget
{
    public string spriteName = "";
}

public class UILabel : UIWidget
{
    public string text = "";
}
