// A stand-in for the engine's camera and screen, not the engine: no renderer draws here. The screen
// has the size, density and orientation Host gives it, and a camera casts rays by its projection
// from its transform.
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float orthographicSize { get; set; } = 5f;

        public bool orthographic { get; set; }

        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// The viewport, as shares of the screen.
        /// </summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// The first enabled camera whose game object is tagged MainCamera, or null.
        /// </summary>
        public static Camera main
        {
            get { return Host.LiveComponents<Camera>().FirstOrDefault(camera => camera.isActiveAndEnabled && camera.CompareTag("MainCamera")); }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>
        /// A ray from the near plane through the screen point (pixels from the bottom left): from
        /// the camera's position for a perspective camera, straight ahead for an orthographic one.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)pixelWidth / pixelHeight;
            float x = position.x / pixelWidth * 2f - 1f;
            float y = position.y / pixelHeight * 2f - 1f;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                var offset = new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane);
                return new Ray(transform.position + rotation * offset, rotation * Vector3.forward);
            }
            float tangent = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var direction = new Vector3(x * tangent * aspect, y * tangent, 1f);
            return new Ray(transform.position + rotation * (direction * nearClipPlane), rotation * direction);
        }
    }

    public static class Screen
    {
        public const int DefaultWidth = 1920;
        public const int DefaultHeight = 1080;
        public const float DefaultDpi = 96f;

        public static int width { get; internal set; } = DefaultWidth;

        public static int height { get; internal set; } = DefaultHeight;

        public static float dpi { get; internal set; } = DefaultDpi;

        public static ScreenOrientation orientation { get; internal set; } = ScreenOrientation.LandscapeLeft;
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The current event system is the last one enabled. A pointer is over its interface when Host
    /// says so. Each frame the input module on its object processes input, and ray casts go to
    /// the live ray casters.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private void Update()
        {
            BaseInputModule module = GetComponent<BaseInputModule>();
            if (module != null && module.isActiveAndEnabled)
            {
                module.Process();
            }
        }

        public void RaycastAll(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in Host.LiveComponents<BaseRaycaster>())
            {
                if (raycaster.isActiveAndEnabled)
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
        }

        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return Host.pointersOverUi.Contains(pointerId);
        }
    }
}
