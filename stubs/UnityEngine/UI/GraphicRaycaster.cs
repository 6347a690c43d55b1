// A stand-in for the engine's UI ray caster, not the engine: nothing is hit, as nothing is drawn.
namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
    }
}
