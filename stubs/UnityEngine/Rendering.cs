// Stands in for the rendering side, nothing drawn: RenderSettings, Camera, Light, Renderer, SpriteRenderer,
// Material, Shader, Projector, Terrain and Gizmos hold what the scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog;
        public static float fogStartDistance, fogEndDistance;
        public static Color fogColor, ambientLight;
        public static Material skybox;
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f, nearClipPlane = 0.3f;

        // Orthographic: the ray starts on the near plane under the screen point and runs along the camera's forward.
        public Ray ScreenPointToRay(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            float x = (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, y = (p.y / Screen.height - 0.5f) * 2f * orthographicSize;
            var t = transform;
            return new Ray(t.position + t.right * x + t.up * y + t.forward * nearClipPlane, t.forward);
        }
    }

    public class Light : Behaviour { public float intensity = 1f; }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class SpriteRenderer : Renderer { public Color color = Color.white; }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Shader shader;

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out var c) ? c : Color.white; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out var v) ? v : Vector2.zero; }
    }

    public class Shader : Object { }

    public class Projector : Behaviour { public float orthographicSize = 10f, aspectRatio = 1f; }

    public class Terrain : Behaviour
    {
        public float heightmapPixelError = 5f, basemapDistance = 1000f;
        public Terrain() { activeTerrain = this; }
        // The terrain made last, as the one a scene load brings.
        public static Terrain activeTerrain { get; private set; }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
