// A stand-in for the engine's NetworkIdentity, not the engine: the component that gives a game
// object its network id and names its prefab by asset id. Only the stand-in sets the id.
namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
        [SerializeField]
        private NetworkHash128 m_AssetId;

        public NetworkInstanceId netId { get; internal set; }

        public NetworkHash128 assetId
        {
            get { return m_AssetId; }
        }

        public NetworkConnection clientAuthorityOwner { get; internal set; }
    }
}
