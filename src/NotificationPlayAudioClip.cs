/*
 * Notification requesting playback of an audio clip, with an optional parent GameObject and delay.
 */
using Lanvivia.AudioManagement;
using Lanvivia.NotificationManagement;
using UnityEngine;

namespace Lanvivia
{
    public class NotificationPlayAudioClip : BaseNotification
    {
        public AudioClipProperties properties;
        public GameObject parent;
        public float delay;

        /// <summary>
        /// Parent defaults to null and delay to 0; the fields stay public and writable after
        /// construction.
        /// </summary>
        public NotificationPlayAudioClip(AudioClipProperties properties, GameObject parent = null, float delay = 0)
        {
            this.parent = parent;
            this.properties = properties;
            this.delay = delay;
        }
    }
}
