using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when the client spawns an object the server sent, once it is set up.
    /// </summary>
    public class ClientHasSpawnedGameObjectNotification : BaseNotification
    {
        public readonly GameObject gameObject;

        public ClientHasSpawnedGameObjectNotification(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }
    }
}
