using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when the client unspawns an object, before it is destroyed.
    /// </summary>
    public class ClientHasUnspawnedGameObjectNotification : BaseNotification
    {
        public readonly GameObject gameObject;

        public ClientHasUnspawnedGameObjectNotification(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }
    }
}
