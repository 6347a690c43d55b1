/*
 * Create builds the object through CreateInstance and then calls the two-argument Setup, which
 * runs the base setup, stores the shared time synchronisation and registers OnTimeSync for
 * TimeSyncMessage. Each such message then resynchronises the monotonic clock to the server time it
 * carries.
 */
using System;
using Lanvivia.Hierarchy;
using Lanvivia.Timing;
using Lanvivia.UnityWrapper;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Client object created on connecting: it takes the server's time from each TimeSyncMessage
    /// and resynchronises the client's monotonic clock to it.
    /// </summary>
    public class ClientController : BaseNotificationObject
    {
        private MonotonicTimeSynchronisation timeSynchronisation;

        protected override void Setup(IInitialiser initialiser)
        {
            // Throws so that setup can only happen with a time synchronisation supplied.
            throw new InvalidOperationException("Incorrect version of Setup() called.");
        }

        protected virtual void Setup(IInitialiser initialiser, MonotonicTimeSynchronisation timeSynchronisation)
        {
            base.Setup(initialiser);

            // Stored before listening, so OnTimeSync never runs without it.
            this.timeSynchronisation = timeSynchronisation;

            this.Listen<TimeSyncMessage>(this, OnTimeSync);
        }

        private void OnTimeSync(TimeSyncMessage message)
        {
            timeSynchronisation.ResynchroniseMonotonicNow(message.time);
        }

        public static ClientController Create(IInitialiser initialiser, MonotonicTimeSynchronisation timeSynchronisation)
        {
            ClientController newObject = CreateInstance<ClientController>();
            newObject.Setup(initialiser, timeSynchronisation);

            return newObject;
        }
    }
}
