/*
 * Base for peer-to-peer messages that are also notifications. Each subclass writes its own data by
 * implementing Serialise.
 */
using UnityEngine.Networking;
using Lanvivia.NotificationManagement;


namespace Lanvivia.Networking.PeerToPeer
{
    [SerialiseOptInAttribute]
    public abstract class BasePeerToPeerMessage : BaseNotification, IPeerToPeerMessage
    {
        protected BasePeerToPeerMessage()
            : base()
        {
            // Do nothing
        }

        #region IPeerToPeerSerialisation Implementation
        public abstract void Serialise(IPeerToPeerSerialiser serialiser);
        #endregion
    }
}
