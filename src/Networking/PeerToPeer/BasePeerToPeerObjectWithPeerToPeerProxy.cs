/*
 * Adds netId filtering to proxy-driven objects. IsMyNotification and IsMyMessage fetch netId from
 * the proxy on each call, so the match follows whichever networked object the proxy currently
 * represents.
 */
using Lanvivia.Pattern;
using Lanvivia.UnityWrapper;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerObjectWithPeerToPeerProxy<TProxy> : BasePeerToPeerObjectWithProxy<TProxy>
        where TProxy : IPeerToPeerAuthorityProxy
    {
        protected BasePeerToPeerObjectWithPeerToPeerProxy()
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
