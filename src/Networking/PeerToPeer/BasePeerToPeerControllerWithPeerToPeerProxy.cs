/*
 * Adds netId-based filtering to proxy controllers. IsMyNotification and IsMyMessage read netId
 * from the proxy on every call and ask the notification or message whether it targets that id. The
 * controller therefore matches traffic for whichever networked object its proxy currently stands
 * for.
 */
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

            return notification.IsIntendedFor(netId);
        }

        protected bool IsMyMessage(BasePeerToPeerMessageWithPeerToPeerId message)
        {
            TProxy proxy = this.proxy;
            IPeerToPeerInstanceId netId = proxy.netId;

            return message.IsIntendedFor(netId);
        }
    }
}
