// A stand-in for the engine's camera and screen, not the engine: no renderer draws here.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get { return null; }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(position, Vector3.forward);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 0; }
        }

        public static float dpi
        {
            get { return 96f; }
        }
    }

    public class Material : Object
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }
    }
}
