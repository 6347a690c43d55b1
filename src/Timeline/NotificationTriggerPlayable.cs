/*
 * Sends one notification through the scene's NotificationManager, fetched from the initialiser,
 * each time its Timeline clip starts playing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;

namespace Lanvivia.Timeline
{
    [Serializable]
    public class NotificationTriggerPlayable : PlayableBehaviour
    {
        private IInitialiser initialiser;
        private INotification notification;

        public void Setup(IInitialiser initialiser, INotification notification)
        {
            this.initialiser = initialiser;
            this.notification = notification;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Both fields stay null when the asset could not resolve a scene initialiser, and the
            // clip then sends nothing.
            if (initialiser != null && notification != null)
            {
                initialiser.GetManager<NotificationManager>().Trigger(notification);
            }
        }
    }
}
