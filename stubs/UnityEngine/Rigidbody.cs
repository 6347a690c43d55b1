// A stand-in for the engine's physics body, not the engine: it holds its velocity and nothing moves it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }
}
