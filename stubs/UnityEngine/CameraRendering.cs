// A stand-in for the engine's camera rendering, not the engine: the settings are kept as set and
// Render draws nothing, leaving the target texture blank.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public partial class Camera
    {
        public RenderTexture targetTexture { get; set; }

        public CameraClearFlags clearFlags { get; set; }

        public Color backgroundColor { get; set; }

        public int cullingMask { get; set; } = -1;

        public float farClipPlane { get; set; } = 1000f;

        public void Render()
        {
        }
    }

    public partial struct LayerMask
    {
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "RenderTexture" };

        /// <summary>
        /// The engine's built-in layers and the project's own ("RenderTexture", 8); -1 for a name
        /// no layer has.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(layerNames, layerName);
        }
    }
}
