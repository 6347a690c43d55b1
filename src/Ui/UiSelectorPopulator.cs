/*
 * Drives UI elements from a selector node's current state string. The abstract base holds the
 * node, and each subclass keeps states keyed by name and on every Refresh looks up
 * CurrentStateString and applies the match: playing an animation clip, switching GameObjects on
 * and off, setting an image's sprite and colour, setting a colour, setting text, or selecting an
 * entry in a scroll view. Where no state matches, the image, colour and text variants fall back to
 * values captured from their target at Setup. The text variants share a generic base that rebinds
 * each state's text node at Register and leaves display to an abstract Refresh overload.
 */
namespace Lanvivia.Ui
{
    using System;
    using Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Setup here only checks that a node has been registered; subclasses call it first and add
    /// their own checks.
    /// </summary>
    public abstract class UiSelectorPopulator : UiPopulator
    {
        [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
        [SerializeField] protected UiDataStorageNodeSelector selectorData;

        public override UiDataStorageNode Node { get { return selectorData; } }

        protected override bool Setup()
        {
            return selectorData != null;
        }

        public override void Register(UiDataStorageNode node)
        {
            selectorData = (UiDataStorageNodeSelector)node;
        }

        /// <summary>
        /// Lets a subclass drop references to GameObjects or components being removed; among the
        /// classes here only UiSelectorPopulatorEnable removes anything.
        /// </summary>
        public abstract void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList);
    }

    /// <summary>
    /// Plays the clip of the current state through an Animation component or a
    /// UiAnimatePopulatorSingleClip, and reports start and completion of each state to the node.
    /// </summary>
    public class UiSelectorPopulatorAnimation : UiSelectorPopulator
    {
        [Serializable]
        class State
        {
            [UiDataStorageNodeSelector.StateAttribute]
            [SerializeField] public string state;
            [SerializeField] public AnimationClip animation;
        }

        [SerializeField] State[] stateList;
        [SerializeField] Animation animationObject;
        [SerializeField] bool animateAtStartup = true;
        [SerializeField] UiAnimatePopulatorSingleClip animateSingleClip;
        /// <summary>
        /// currentState is the last matched state; playingState is the one whose clip was started
        /// on animationObject, kept apart so completion is reported for the state that actually
        /// played.
        /// </summary>
        State currentState;
        State playingState;
        bool playing;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        protected override bool Setup()
        {
            // Clips are added under their own names to the Animation component when one is set,
            // otherwise to the single-clip populator; with neither, Setup fails, while an empty
            // stateList still succeeds.
            if (base.Setup() && stateList != null)
            {
                if (animationObject != null)
                {
                    for (int i = 0; i < stateList.Length; ++i)
                    {
                        State state = stateList[i];
                        animationObject.AddClip(state.animation, state.animation.name);
                    }
                    return true;
                }
                else if (animateSingleClip != null)
                {
                    for (int i = 0; i < stateList.Length; ++i)
                    {
                        State state = stateList[i];
                        animateSingleClip.AddClip(state.animation, state.animation.name);
                    }
                    return true;
                }
            }

            return false;
        }

        protected override void Refresh()
        {
            string currentStateString = selectorData.CurrentStateString;
            // Reduces to currentState != null || animateAtStartup. currentState is null before the
            // first match and after any string with no match, so with animateAtStartup false the
            // first matched state, and the first after an unmatched string, is reported as started
            // but its clip is not played on animationObject. The single-clip path ignores this
            // flag.
            bool animateImmediately = currentState != null || (currentState == null && animateAtStartup);

            if (currentState == null || currentState.state != currentStateString)
            {
                // Array.Find returns the first state with that name, or null, which keeps
                // currentState null and makes the lookup run again next refresh.
                currentState = Array.Find(stateList, item => item.state == currentStateString);

                if (currentState != null)
                {
                    // Reported whether or not a clip is then played.
                    selectorData.OnStateStarted(currentState.state);

                    if (animateSingleClip != null)
                    {
                        animateSingleClip.SetClip(currentState.animation);
                        // Declared before assignment so the handler can unsubscribe itself after
                        // the first state change. It reports the state whose clip it was added
                        // for, whatever state is current when the event fires.
                        Action<bool> stateChangedAction = null;
                        UiDataStorageNodeAnimate animationData = animateSingleClip.AnimationDataStorageNode;
                        State clipState = currentState;
                        stateChangedAction = inconsequential => 
                        {
                            selectorData.OnStateComplete(clipState.state);
                            animationData.stateHasChangedEvent -= stateChangedAction;
                        };
                        animationData.stateHasChangedEvent += stateChangedAction;
                    }
                    else if (animateImmediately)
                    {
                        animationObject.clip = currentState.animation;
                        // StopAll stops any other clip on the component before this one starts.
                        animationObject.Play(PlayMode.StopAll);
                        playing = true;
                        playingState = currentState;
                    }
                }
            }

            // Completion is found by polling isPlaying each refresh. The playing flag ensures it
            // is reported once per play, for the state that was played.
            if (playing && !animationObject.isPlaying)
            {
                selectorData.OnStateComplete(playingState.state);
                playing = false;
            }
        }
    }

    /// <summary>
    /// Activates the GameObjects listed by every state named in the current state string and
    /// deactivates those listed only by other states.
    /// </summary>
    public class UiSelectorPopulatorEnable : UiSelectorPopulator
    {
        [Serializable]
        class State
        {
            [UiDataStorageNodeSelector.StateAttribute]
            [SerializeField] public string state;
            [SerializeField] public GameObject[] enableList;
        }

        [SerializeField] State[] stateList;
        /// <summary>
        /// Null until the first refresh, so the first refresh applies the state.
        /// </summary>
        string previousState;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
            // For each state, its list minus the removed objects is built as a set and written
            // back only when the size differs. The set also drops duplicates, so a list naming one
            // object twice is rewritten even if nothing was removed, and the new array's order is
            // whatever the set yields.
            foreach (State state in stateList)
            {
                System.Collections.Generic.HashSet<GameObject> remainingSet = new System.Collections.Generic.HashSet<GameObject>(state.enableList);
                remainingSet.ExceptWith(dereferenceGameObjectSet);
                if (remainingSet.Count != state.enableList.Length)
                {
                    state.enableList = new GameObject[remainingSet.Count];
                    remainingSet.CopyTo(state.enableList);
                }
            }
        }

        protected override bool Setup()
        {
            return base.Setup() && stateList != null;
        }

        /// <summary>
        /// Matches by instance ID and replaces every occurrence in every state's list in place.
        /// </summary>
        public void ReplaceAllInstancesOfGameObjectWith(GameObject replaceObject, GameObject withObject)
        {
            foreach (State state in stateList)
            {
                for (int i = 0; i < state.enableList.Length; ++i)
                {
                    GameObject item = state.enableList[i];
                    if (item.GetInstanceID() == replaceObject.GetInstanceID())
                    {
                        state.enableList[i] = withObject;
                    }
                }
            }
        }

        protected override void Refresh()
        {
            string currentState = selectorData.CurrentStateString;

            if (previousState != currentState)
            {
                // '|' separates several state names active at once. Example: "open|highlighted"
                // matches both states named so, and objects listed by neither are switched off.
                string[] currentStateList = currentState.Split('|');
                List<State> foundStateList = new List<State>();
                // A state is added at most once, at its first matching name, even if the string
                // repeats it.
                for (int i = 0; i < stateList.Length; ++i)
                {
                    State state = stateList[i];
                    for (int j = 0; j < currentStateList.Length; ++j)
                    {
                        if (state.state == currentStateList[j])
                        {
                            foundStateList.Add(state);
                            break;
                        }
                    }
                }

                HashSet<GameObject> enabledObjectSet = new HashSet<GameObject>();

                foreach (State state in foundStateList)
                {
                    enabledObjectSet.UnionWith(state.enableList);
                }

                // Enabling first and then disabling only objects outside the set means an object
                // listed by both an active and an inactive state ends up active.
                foreach (GameObject enableObject in enabledObjectSet)
                {
                    enableObject.SetActive(true);
                }

                foreach (State state in stateList)
                {
                    foreach (GameObject disableObject in state.enableList)
                    {
                        if (!enabledObjectSet.Contains(disableObject))
                        {
                            disableObject.SetActive(false);
                        }
                    }
                }

                // Remembered so this work runs only when the string changes; objects toggled
                // elsewhere in between are not corrected until it does.
                previousState = currentState;
            }
        }
    }

    /// <summary>
    /// Sets sprite and colour per state, on the LanviviaImage when one is assigned, otherwise on
    /// the UI Image.
    /// </summary>
    public class UiSelectorPopulatorImage : UiSelectorPopulator
    {
        [Serializable]
        class State
        {
            [SerializeField]
            [UiDataStorageNodeSelector.StateAttribute]
            public string state;
            public UiPopulator.SpriteValue spriteValue;
            public UiPopulator.ColourValue colourValue;

            [SerializeField]
            [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
            public UiDataStorageNodeImage imageData;

            public bool Valid { get { return imageData != null; } }

            public void Initialise(UiSelectorPopulatorImage selectorImage)
            {
                spriteValue = new UiPopulator.SpriteValue(imageData.sprite, selectorImage.defaultSprite);
                colourValue = new UiPopulator.ColourValue(imageData.colour, selectorImage.defaultColour);
            }
        }

        [SerializeField] UnityEngine.UI.Image image;
        [SerializeField] LanviviaImage neonPlayImage;
        /// <summary>
        /// Index of the state previewed by OnEditorRefresh; an index at or past the list length
        /// previews no state.
        /// </summary>
        [SerializeField] int editorStateIndex;

        /// <summary>
        /// Captured from the target in Initialise and used both as fallbacks inside each state's
        /// values and when no valid state matches.
        /// </summary>
        Sprite defaultSprite;
        Color defaultColour;
        [SerializeField] State[] stateList;

        public string[] StateNameList { get { return Array.ConvertAll(stateList, item => item.state); } }

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        public override void OnEditorRefresh()
        {
            base.OnEditorRefresh();
            // Unlike ImageSprite and ImageColor, this checks image before neonPlayImage, and only
            // the LanviviaImage path previews colour and material. Each override is set to null
            // when the state, its imageData or the assigned value is missing.
            State state = stateList != null && stateList.Length > editorStateIndex ? stateList[editorStateIndex] : null;

            if (image != null)
            {
                image.overrideSprite = state != null && state.imageData != null && state.imageData.sprite.Assigned ? state.imageData.sprite.Value : null;
            }
            else if (neonPlayImage != null)
            {
                neonPlayImage.overrideSprite = state != null && state.imageData != null && state.imageData.sprite.Assigned ? state.imageData.sprite.Value : null;
                neonPlayImage.overrideColour = state != null && state.imageData != null && state.imageData.colour.Assigned ? (Color?)state.imageData.colour.Value : null;
                neonPlayImage.overrideMaterial = state != null && state.imageData != null && state.imageData.material.Assigned ? state.imageData.material.Value : null;
            }
        }

        protected override bool Setup()
        {
            if (base.Setup())
            {
                // At least one image target is required, and stateList must exist before
                // Initialise walks it.
                if (image != null || neonPlayImage != null)
                {
                    if (stateList != null)
                    {
                        Initialise();
                        return true;
                    }
                }
            }

            return false;
        }

        private Sprite ImageSprite
        {
            // When both targets are assigned, the LanviviaImage takes priority for reading and
            // writing alike.
            get { return neonPlayImage != null ? neonPlayImage.sprite : image.sprite; }
            set { if (neonPlayImage == null) image.sprite = value;  else neonPlayImage.sprite = value; }
        }

        private Color ImageColor
        {
            get { return neonPlayImage != null ? neonPlayImage.color : image.color; }
            set { if (neonPlayImage == null) image.color = value; else neonPlayImage.color = value; }
        }

        protected void Initialise()
        {
            // Defaults must be read before the loop because State.Initialise passes defaultSprite
            // and defaultColour into each state's values.
            defaultSprite = ImageSprite;
            defaultColour = ImageColor;

            foreach (State state in stateList)
            {
                // States without imageData get no values, and Refresh treats them like an
                // unmatched name.
                if (state.Valid)
                {
                    state.Initialise(this);
                }
            }
        }

        protected override void Refresh()
        {
            string currentState = selectorData.CurrentStateString;
            // First state with the name, or null.
            State state = Array.Find(stateList, item => item.state == currentState);

            if (state != null && state.Valid)
            {
                ImageSprite = state.spriteValue.Value;
                ImageColor = state.colourValue.Value;
            }
            else
            {
                ImageSprite = defaultSprite;
                ImageColor = defaultColour;
            }
        }
    }

    /// <summary>
    /// Same lookup as UiSelectorPopulatorImage, but sets only the colour of a UI Image from a
    /// colour value per state.
    /// </summary>
    public class UiSelectorPopulatorImageColour : UiSelectorPopulator
    {
        [Serializable]
        class State
        {
            [SerializeField]
            [UiDataStorageNodeSelector.StateAttribute]
            public string state;
            public UiPopulator.ColourValue colourValue;

            [SerializeField]
            [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
            public UiDataStorageNode.ColourValue colourData;

            public bool Valid { get { return colourData != null; } }

            public void Initialise(UiSelectorPopulatorImageColour selectorImage)
            {
                colourValue = new UiPopulator.ColourValue(colourData, selectorImage.defaultColour);
            }
        }

        [SerializeField] UnityEngine.UI.Image image;
        Color defaultColour;

        [SerializeField] State[] stateList;

        protected override bool Setup()
        {
            if (base.Setup() && stateList != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        protected void Initialise()
        {
            // Captured before the states are initialised because each state's colour value uses it
            // as its fallback.
            defaultColour = image.color;

            foreach (State state in stateList)
            {
                if (state.Valid)
                {
                    state.Initialise(this);
                }
            }
        }

        protected override void Refresh()
        {
            string currentState = selectorData.CurrentStateString;
            State state = Array.Find(stateList, item => item.state == currentState);

            // Unmatched names and states without colourData both restore the colour captured at
            // Setup.
            if (state != null && state.Valid)
            {
                image.color = state.colourValue.Value;
            }
            else
            {
                image.color = defaultColour;
            }
        }

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }
    }

    public class UiSelectorPopulatorRawText : UiUnitySelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue>
    {
        [Serializable]
        new class ConcreteState : State
        {
            /// <summary>
            /// Wraps the state's text node value with the populator's defaultText as fallback;
            /// built in Initialise after the base has wrapped the colour.
            /// </summary>
            UiPopulator.StringValue text;

            public override string TextValue { get { return text.Value; } }

            public override void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue> selectorText)
            {
                base.Initialise(selectorText);
                text = new UiPopulator.StringValue(textData.text, selectorText.defaultText);
            }
        }

        /// <summary>
        /// Serialised as the concrete type; StateList hands it to the base as an array of the base
        /// State type.
        /// </summary>
        [SerializeField] ConcreteState[] stateList;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        protected override UiSelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue>.State[] StateList { get { return stateList; } }
    }

    /// <summary>
    /// TextMeshPro counterpart of UiSelectorPopulatorRawText, with the same raw string text per
    /// state.
    /// </summary>
    public class UiSelectorPopulatorRawTextMeshPro : UiSelectorPopulatorTextMeshProCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue>
    {
        [Serializable]
        new class ConcreteState : State
        {
            UiPopulator.StringValue text;

            public override string TextValue { get { return text.Value; } }

            public override void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue> selectorText)
            {
                base.Initialise(selectorText);
                // defaultText already holds the TextMeshPro component's text here, because
                // UiSelectorPopulatorTextMeshProCommon.Initialise sets it before running the state
                // loop.
                text = new UiPopulator.StringValue(textData.text, selectorText.defaultText);
            }
        }

        [SerializeField] ConcreteState[] stateList;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        protected override UiSelectorPopulatorTextCommon<UiDataStorageNodeRawText, UiDataStorageNode.StringValue>.State[] StateList { get { return stateList; } }
    }

    /// <summary>
    /// Selects the entry named by the current state in a ScrollViewSelector.
    /// </summary>
    public class UiSelectorPopulatorScrollView : UiSelectorPopulator
    {
        [SerializeField] ScrollViewSelector scrollViewSelector;
        /// <summary>
        /// Last state the selector accepted.
        /// </summary>
        string previousState;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        protected override bool Setup()
        {
            if (base.Setup() && scrollViewSelector != null)
            {
                // Lets the node force a reselection whenever it sets a state.
                selectorData.stateSetAction += OnStateSet;
                return true;
            }

            return false;
        }

        protected override void Shutdown()
        {
            selectorData.stateSetAction -= OnStateSet;
        }

        void OnStateSet()
        {
            // Clearing it makes the next Refresh call Select again even if the state string is
            // unchanged.
            previousState = null;
        }

        protected override void Refresh()
        {
            string currentState = selectorData.CurrentStateString;

            // previousState advances only when Select returns true, so a rejected state is tried
            // again on every refresh.
            if (currentState != previousState && scrollViewSelector.Select(currentState))
            {
                previousState = currentState;
            }
        }
    }

    /// <summary>
    /// Like UiSelectorPopulatorRawText, but each state's text is a localisation value, cast to
    /// string when read.
    /// </summary>
    public class UiSelectorPopulatorText : UiUnitySelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue>
    {
        [Serializable]
        new class ConcreteState : State
        {
            UiPopulator.LocalisationValue text;

            public override string TextValue { get { return (string)text.Value; } }

            public override void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue> selectorText)
            {
                base.Initialise(selectorText);
                text = new UiPopulator.LocalisationValue(textData.text, selectorText.defaultText);
            }
        }

        [SerializeField] ConcreteState[] stateList;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        protected override UiSelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue>.State[] StateList { get { return stateList; } }
    }

    /// <summary>
    /// TextMeshPro counterpart of UiSelectorPopulatorText.
    /// </summary>
    public class UiSelectorPopulatorTextMeshPro : UiSelectorPopulatorTextMeshProCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue>
    {
        [Serializable]
        new class ConcreteState : State
        {
            UiPopulator.LocalisationValue text;

            public override string TextValue { get { return (string)text.Value; } }

            public override void Initialise(UiSelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue> selectorText)
            {
                base.Initialise(selectorText);
                text = new UiPopulator.LocalisationValue(textData.text, selectorText.defaultText);
            }
        }

        [SerializeField] ConcreteState[] stateList;

        public override void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList)
        {
        }

        protected override UiSelectorPopulatorTextCommon<UiDataStorageNodeText, UiDataStorageNode.LocalisationValue>.State[] StateList { get { return stateList; } }
    }

    /// <summary>
    /// Shared base for the text selectors: each state pairs a name with a text node supplying
    /// colour and text, and Refresh passes the first state matching the current state string, or
    /// null, to the abstract overload that writes to the actual text component.
    /// </summary>
    public abstract class UiSelectorPopulatorTextCommon<TNodeText, TDataValue> : UiSelectorPopulator 
        where TNodeText : UiDataStorageNodeTextCommon<TDataValue>
        where TDataValue : UiDataStorageNode.IDataValue
    {
        [Serializable]
        protected abstract class State
        {
            [UiDataStorageNodeSelector.StateAttribute]
            [SerializeField] public string state;
            /// <summary>
            /// Built in Initialise from textData's colour with the populator's defaultColour as
            /// fallback, so defaultColour must be set first.
            /// </summary>
            public UiPopulator.ColourValue colourValue;

            [ExtendedSerialisationBehaviour.NullPrefabSerialisationAttribute]
            [SerializeField] public TNodeText textData;

            public abstract string TextValue { get; }

            public virtual void Initialise(UiSelectorPopulatorTextCommon<TNodeText, TDataValue> selectorText)
            {
                colourValue = new UiPopulator.ColourValue(textData.colour, selectorText.defaultColour);
            }
        }

        /// <summary>
        /// Filled by a derived class from its text component before the states are initialised;
        /// states use it as their text fallback.
        /// </summary>
        public string defaultText;
        protected Color defaultColour;
        protected abstract State[] StateList { get; }

        protected abstract void Refresh(State textState);

        protected override bool Setup()
        {
            if (base.Setup() && StateList != null)
            {
                Initialise();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every state is initialised with no validity check, so each needs its textData set.
        /// </summary>
        protected virtual void Initialise()
        {
            foreach (State state in StateList)
            {
                state.Initialise(this);
            }
        }

        public override void Register(UiDataStorageNode node)
        {
            // base.Register stores the node first, because the loop reads its referenceList.
            base.Register(node);

            foreach (var state in StateList)
            {
                foreach (UiDataStorageNode refNode in selectorData.referenceList)
                {
                    // Replaces the serialised text node with the referenced node of the same type
                    // and identifier, so the state reads the instance the selector node refers to.
                    // textData must already be set, since its identifier is read, and when several
                    // references match, the last one wins.
                    if (refNode is TNodeText && state.textData.identifier == refNode.identifier)
                    {
                        state.textData = (TNodeText)refNode;
                    }
                }
            }
        }

        protected override void Refresh()
        {
            string currentState = selectorData.CurrentStateString;
            // Null when no state has this name; the overload decides what to show then.
            State state = Array.Find(StateList, item => item.state == currentState);
            Refresh(state);
        }
    }

    public abstract class UiSelectorPopulatorTextMeshProCommon<TNodeText, TDataValue> : UiSelectorPopulatorTextCommon<TNodeText, TDataValue>
        where TNodeText : UiDataStorageNodeTextCommon<TDataValue>
        where TDataValue : UiDataStorageNode.IDataValue
    {
        [SerializeField] protected TMPro.TextMeshProUGUI text;

        protected override void Initialise()
        {
            // Defaults are captured before base.Initialise because each state's colour and text
            // values take them as fallbacks.
            defaultText = text.text;
            defaultColour = text.color;
            base.Initialise();
        }

        protected override void Refresh(State textState)
        {
            if (textState != null)
            {
                text.color = textState.colourValue.Value;
                // The node formats the state's text value before it is displayed.
                text.text = textState.textData.FormatText(textState.TextValue);
            }
            else
            {
                // An unmatched state restores the colour and text the component had at Setup.
                text.color = defaultColour;
                text.text = defaultText;
            }
        }
    }
}
