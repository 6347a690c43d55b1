/*
 * Node that only carries serialised audio clip properties, which the animator reads for its
 * forward and backward sounds.
 */
using Lanvivia.AudioManagement;
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiDataStorageNodeAudioClip : UiDataStorageNode
    {
        [SerializeField]
        public AudioClipProperties audioClipProperties;
    }
}
