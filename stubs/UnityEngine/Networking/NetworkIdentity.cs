// A stand-in for the engine's NetworkIdentity, not the engine: the component that gives a game
// object its network id. Only the stand-in sets the id.
namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
    }
}
