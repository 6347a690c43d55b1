/*
 * Adds checks that tell whether a notification or message is meant for this state, by asking it
 * whether it targets the proxy's net id.
 */
using Lanvivia.Hierarchy;

namespace Lanvivia.Networking.PeerToPeer {
    public abstract class BasePeerToPeerStateWithPeerToPeerProxy<TProxy> : BasePeerToPeerStateWithProxy<TProxy>
        where TProxy : IPeerToPeerAuthorityProxy {

        protected BasePeerToPeerStateWithPeerToPeerProxy(IInitialiser initialiser, TProxy proxy) : base(initialiser, proxy) { }

        protected bool IsMyNotification(BaseNotificationWithPeerToPeerId notification) {
            return notification.IsIntendedFor(this.proxy.netId);
        }

        protected bool IsMyMessage(BasePeerToPeerMessageWithPeerToPeerId message) {
            return message.IsIntendedFor(proxy.netId);
        }
    }
}
