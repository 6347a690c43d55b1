using Lanvivia.Pattern;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerControllerWithPeerToPeerProxy<TProxy> : BasePeerToPeerControllerWithProxy<TProxy>
        where TProxy : IPeerToPeerAuthorityProxy
    {
        protected BasePeerToPeerControllerWithPeerToPeerProxy()
            : base()
        {
            // Do nothing
        }

        protected bool IsMyNotification(BaseNotificationWithPeerToPeerId notification)
        {
            TProxy proxy = this.proxy;
            IPeerToPeerInstanceId netId = proxy.netId;

            bool result = notification.IsIntendedFor(netId);
            return result;
        }

        protected bool IsMyMessage(BasePeerToPeerMessageWithPeerToPeerId message)
        {
            TProxy proxy = this.proxy;
            IPeerToPeerInstanceId netId = proxy.netId;

            bool result = message.IsIntendedFor(netId);
            return result;
        }
    }
}
