/*
 * Adds an initialised flag to peer-to-peer behaviours that stand for a machine, and announces
 * readiness by triggering a MachineReadyNotification that carries its netId and the behaviour
 * itself.
 */
using UnityEngine;
using UnityEngine.Networking;
using Lanvivia.Helper;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;
using Lanvivia.UnityWrapper;
using Lanvivia.Networking.PeerToPeer.Unet;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerMachineBehaviour : BasePeerToPeerBehaviour
    {
        private bool initialised;

        protected BasePeerToPeerMachineBehaviour() : base()
        {
            // Do nothing
        }

        public bool isInitialised
        {
            get { return initialised; }
            protected set
            {
                // Only a change from false to true triggers the notification. Setting the same
                // value again, or going back to false, sends nothing, so listeners hear once per
                // change to ready.
                if (initialised != value)
                {
                    initialised = value;

                    if (value)
                    {
                        INotification notification = new MachineReadyNotification(netId, this);
                        Trigger(notification);
                    }
                }
            }
        }
    }
}
