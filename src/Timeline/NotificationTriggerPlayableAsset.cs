/*
 * Timeline clip asset that resolves a SceneInitialiser and builds the notification that
 * NotificationTriggerPlayable sends on play.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;

namespace Lanvivia.Timeline
{
    public class NotificationTriggerPlayableAsset : PlayableAsset
    {
        /// <summary>
        /// Each member name is joined to "Notification" to find the notification class to create.
        /// </summary>
        public enum NotificationType
        {
            TimelineStart,
            TimelineEnd
        }

        public ExposedReference<SceneInitialiser> initialiser;
        public NotificationType notification;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            ScriptPlayable<NotificationTriggerPlayable> playable = ScriptPlayable<NotificationTriggerPlayable>.Create(graph);

            SceneInitialiser sceneInitialiser = initialiser.Resolve(graph.GetResolver());
            if (sceneInitialiser != null)
            {
                // The owner must carry a PlayableDirector. The name of that director's object is
                // passed to the notification's constructor.
                string timelineName = owner.GetComponent<PlayableDirector>().name;

                // For example, TimelineEnd looks up a type named NotificationTimelineEnd by that
                // bare name, with no namespace, and constructs it with the timeline name.
                INotification notificationInstance = (INotification)Activator.CreateInstance(Type.GetType("Notification" + notification), timelineName);
                playable.GetBehaviour().Setup(sceneInitialiser, notificationInstance);
            }

            return playable;
        }
    }
}
