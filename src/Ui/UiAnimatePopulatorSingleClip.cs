using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// An animate populator whose clip is chosen from outside: setting a clip plays the node
    /// forward over it from the start.
    /// </summary>
    public class UiAnimatePopulatorSingleClip : UiAnimatePopulator
    {
        public void AddClip(AnimationClip clip, string newName)
        {
            animationObject.AddClip(clip, newName);
        }

        public void SetClip(AnimationClip clip)
        {
            animationObject.clip = clip;

            animationData.SetAnimationTimeValues(clip.length);
            animationData.AnimateState = UiDataStorageNodeAnimate.State.Start;
            animationData.AnimateState = UiDataStorageNodeAnimate.State.Forward;
        }
    }
}
