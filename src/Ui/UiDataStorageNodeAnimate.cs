/*
 * Drives one animation position from 0 to 1 over successive updates and reports progress through
 * states and events. SetAnimationTimeValues must be called first; until then, OnUpdate returns
 * without moving. Each update while playing advances the time by delta × speed × scale, then
 * either wraps when looping or switches to End or Start and fires the matching event. Nodes that
 * list this animator join affectedNodeList and get one StartAnimator per update while it plays.
 * StopAnimators withdraws that at the next update or on shutdown. Reversals can play audio through
 * the manager.
 */
namespace Lanvivia.Ui
{
    using System;
    using UnityEngine;
    using Execution;
    using Localisation;
    using Collections.Generic;

    using Object = UnityEngine.Object;

    using Lanvivia.Events;
    using UnityEngine.Serialization;

    public class UiDataStorageNodeAnimate : UiDataStorageNode
    {
        /// <summary>
        /// The state of the animation
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Neither playing forwards or backwards
            /// </summary>
            Start,
            /// <summary>
            /// Playing forwards
            /// </summary>
            Forward,
            /// <summary>
            /// Finished playing
            /// </summary>
            End,
            /// <summary>
            /// Playing backwards
            /// </summary>
            Backward,
            /// <summary>
            /// An instant jump to the end of the forward transition, completed as reaching the end
            /// is; the state then reads End
            /// </summary>
            FinalForwardState
        }
        public event Action reachedEndOfPlaybackEvent;
        public event Action reachedStartOfPlaybackEvent;

        public event Action<bool> stateHasChangedEvent;
        
        public UiDataStorageNode.BooleanValue allowDisableGameObjectState;

        /// <summary>
        /// FormerlySerializedAs keeps data saved under the old name animationTimeScale, a name that
        /// now survives as a property aliasing this field.
        /// </summary>
        [FormerlySerializedAs("animationTimeScale")]
        public float animationSpeedScale = 1.0f;

        [SerializeField]
        public UiDataStorageNodeAudioClip forwardAudio;
        [SerializeField]
        public UiDataStorageNodeAudioClip backwardAudio;

        /// <summary>
        /// Stays false until SetAnimationTimeValues runs, and OnUpdate does nothing while it is
        /// false.
        /// </summary>
        private bool hasHadEssentialValuesSet = false;
        private float normalizedPlaybackTime = 0.0f;
        private float exteriorSetAnimationLength = 0.0f;
        protected float playbackSpeed;

        /// <summary>
        /// True while the affected nodes hold a StartAnimator from this animator, so StopAnimators
        /// only undoes what was actually done.
        /// </summary>
        private bool startedAnimators = false;

        [SerializeField]
        private State animateState = State.Start;

        public bool looping = false;

        /// <summary>
        /// Created in OnInitialise, so RegisterAffectedNode has no list to add to before this node
        /// is initialised.
        /// </summary>
        private List<UiDataStorageNode> affectedNodeList;
        /// <summary>
        /// The state held before the most recent AnimateState assignment; the setter reads it to
        /// decide whether audio plays when setting off from Start or End.
        /// </summary>
        private State previousState;
        
        public float NormalizedPlaybackTime
        {
            // At Start and End the stored time is ignored and 0 or 1 is returned. The setter
            // writes the field regardless, so 0.5 set while at Start is only read back once
            // Forward begins.
            get
            {
                switch(AnimateState)
                {
                    case State.Start:
                        return 0.0f;
                    case State.End:
                        return 1.0f;
                    default:
                        return normalizedPlaybackTime;
                }
            }
            set
            {
                normalizedPlaybackTime = value;
            }
        }

        public float AnimationLength
        {
            // Returns the length last given to SetAnimationTimeValues, or 0 before that.
            get
            {
                return exteriorSetAnimationLength;
            }
        }

        public float animationTimeScale
        {
            get
            {
                return animationSpeedScale;
            }
            set
            {
                animationSpeedScale = value;
            }
        }

        public void RegisterAffectedNode(UiDataStorageNode node)
        {
            affectedNodeList.Add(node);
        }

        public void UnregisterAffectedNode(UiDataStorageNode node)
        {
            affectedNodeList.Remove(node);
        }

        #region Overrides

        /// <summary>
        /// base.OnInitialise runs first and registers this node with the animators in its own
        /// animatorList; this node's affected list is created only after that.
        /// </summary>
        public override void OnInitialise()
        {
            base.OnInitialise();

            RegisterForUpdate(UpdateType.Update);
            affectedNodeList = new List<UiDataStorageNode>();
        }

        public override void OnShutdown()
        {
            // Stops updates and withdraws any StartAnimator this animator gave. It then drops all
            // listeners before the base removes this node from its own animators.
            UnregisterForUpdate(UpdateType.Update);
            StopAnimators();

            reachedEndOfPlaybackEvent = null;
            reachedStartOfPlaybackEvent = null;
            
            stateHasChangedEvent = null;

            base.OnShutdown();
        }

        /// <summary>
        /// The state of the animation
        /// </summary>
        public State AnimateState
        {
            get { return animateState; }
            set
            {
                // FinalForwardState is never stored: ReachedEndOfPlayback sets End through this
                // same setter and fires the end event.
                switch (value)
                {
                    case State.FinalForwardState:
                        ReachedEndOfPlayback();
                        return;

                    case State.Start:
                        // Reset the normalized time-line
                        normalizedPlaybackTime = 0.0f;
                        break;

                    case State.Forward:
                        // Play forward audio when turning from backward play, or setting off
                        // from a start that backward play reached
                        if((animateState == State.Backward || (animateState == State.Start && previousState == State.Backward)) && forwardAudio != null)
                        {
                            var audio = new NotificationPlayAudioClip(forwardAudio.audioClipProperties, null, 0.0f);
                            audio.properties.spatialBlend = 0.0f;
                            Manager.Trigger(audio);
                        }

                        break;

                    case State.End:
                        // Skip to the end of the normalized time-line
                        normalizedPlaybackTime = 1.0f;
                        break;

                    case State.Backward:
                        // Play backward audio when turning from forward play, or setting off
                        // from an end that forward play reached
                        if ((animateState == State.Forward || (animateState == State.End && previousState == State.Forward)) && backwardAudio != null)
                        {
                            var audio = new NotificationPlayAudioClip(backwardAudio.audioClipProperties, null, 0.0f);
                            audio.properties.spatialBlend = 0.0f;
                            Manager.Trigger(audio);
                        }

                        break;
                }

                // Assigned even when the new state equals the old one. Example: after forward play
                // reaches End, previousState is Forward, so setting Backward plays backwardAudio.
                // Setting End again first makes previousState End, and Backward then sets off
                // without sound.
                previousState = animateState;
                animateState = value;

                if(previousState != animateState)
                {
                    if(stateHasChangedEvent != null)
                    {
                        // True only for Start→Backward and End→Forward; every other change passes
                        // false. Example: Forward→End passes false.
                        bool openedState = (previousState == State.Start && animateState == State.Backward) || (previousState == State.End && animateState == State.Forward);
                        stateHasChangedEvent(openedState);
                    }
                }
            }
        }

        /// <summary>
        /// Called at the start of every update and on shutdown, so an affected node's count stays
        /// raised only for the current update of play.
        /// </summary>
        public void StopAnimators()
        {
            // End animators
            if (startedAnimators)
            {
                affectedNodeList.ForEach(item => item.StopAnimator());
                startedAnimators = false;
            }
        }
        
        /// <summary>
        /// Example: a length of 2 gives a speed of 0.5. At a DeltaTime of 0.02 and a scale of 1,
        /// the time rises by 0.01 per update and reaches 1 after 100 updates.
        /// </summary>
        public override UpdateState OnUpdate()
        {
            // Return if no time values have been set
            if (!hasHadEssentialValuesSet)
                return UpdateState.Updating;

            StopAnimators();

            // Set animators?
            if (affectedNodeList != null && (AnimateState == State.Forward || AnimateState == State.Backward))
            {
                affectedNodeList.ForEach(item => item.StartAnimator());
                startedAnimators = true;
            }

            switch (AnimateState)
            {
                case State.Forward:
                    normalizedPlaybackTime += Manager.DeltaTime * playbackSpeed * animationTimeScale;
                    if(normalizedPlaybackTime >= 1.0f)
                    {
                        if(looping)
                        {
                            // Repeat keeps the overshoot, so 1.03 becomes 0.03.
                            normalizedPlaybackTime = Mathf.Repeat(normalizedPlaybackTime, 1.0f);
                        }
                        else
                        {
                            ReachedEndOfPlayback();
                        }
                    }

                    break;
                case State.Backward:
                    normalizedPlaybackTime -= Manager.DeltaTime * playbackSpeed * animationTimeScale;
                    if(normalizedPlaybackTime <= 0.0f)
                    {
                        if (looping)
                        {
                            // A backward overshoot wraps to the top, so -0.02 becomes 0.98.
                            normalizedPlaybackTime = Mathf.Repeat(normalizedPlaybackTime, 1.0f);
                        }
                        else
                        {
                            ReachedStartOfPlayback();
                        }
                    }

                    break;
            }
            
            return UpdateState.Updating;
        }
        #endregion

        /// <summary>
        /// The state is set before the event, so listeners see End with a read time of 1;
        /// stateHasChangedEvent from the setter fires before this event.
        /// </summary>
        public void ReachedEndOfPlayback()
        {
            AnimateState = State.End;

            if (reachedEndOfPlaybackEvent != null)
                reachedEndOfPlaybackEvent();
        }

        public void ReachedStartOfPlayback()
        {
            // Setting Start resets the stored time to 0 before reachedStartOfPlaybackEvent fires.
            AnimateState = State.Start;

            if (reachedStartOfPlaybackEvent != null)
                reachedStartOfPlaybackEvent();
        }

        public void SetAnimationTimeValues(float animationLength)
        {
            exteriorSetAnimationLength = animationLength;
            // The speed is the inverse of the length, so at scale 1 the time covers 0 to 1 once
            // the summed DeltaTime reaches animationLength. This is float division, so a length of
            // 0 yields infinity rather than throwing.
            playbackSpeed = 1.0f / animationLength;
            hasHadEssentialValuesSet = true;
        }
    }
}
