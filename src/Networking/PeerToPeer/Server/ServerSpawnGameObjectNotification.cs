/*
 * Notification raised by BaseSpawnController after a prefab has been spawned, carrying the spawned
 * GameObject.
 */
using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerSpawnGameObjectNotification : BaseNotification
    {
        public readonly GameObject gameObject;

        public ServerSpawnGameObjectNotification(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }
    }
}
