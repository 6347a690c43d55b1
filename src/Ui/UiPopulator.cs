/*
 * Binds a UI element to a data-storage node and copies the node's values onto the element.
 * ElementValue wraps one node value together with a fallback default: Value returns the node's
 * value once it is assigned and the default otherwise. Start calls the subclass Setup, then takes
 * one of two paths. With observers, change events from wrapped values trigger Refresh. Otherwise
 * the component registers for per-frame updates, and OnUpdate runs OnAnimate when the node has
 * animators and then Refresh. Enable, disable and destroy follow the same choice, and they act
 * only after a successful Setup has set WasSetup.
 */
using System;
using Lanvivia.Execution;
using Lanvivia.Localisation;
using Lanvivia.Profiling;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lanvivia.Ui
{
    public abstract class UiPopulator : ExtendedSerialisationBehaviour
    {
        /// <summary>
        /// Pairs a node value with a default that is used until the node value is assigned; the
        /// typed subclasses below only narrow the node value type, and only LocalisationValue adds
        /// behaviour.
        /// </summary>
        public class ElementValue<TValue>
        {
            private readonly UiDataStorageNode.DataValue<TValue> DataValue;

            /// <summary>
            /// Pending-change flag for the default; it starts true, so the first AcquireDataChanged
            /// after construction reports a change even when nothing is assigned.
            /// </summary>
            private bool defaultChanged;

            /// <summary>
            /// value may be null; then no events are forwarded and Value always returns the
            /// default. The lambdas read the event fields when they fire, so subscribers added
            /// after construction still receive the node's changes.
            /// </summary>
            public ElementValue(UiDataStorageNode.DataValue<TValue> value, TValue defaultValue)
            {
                DataValue = value;

                if (DataValue != null)
                {
                    DataValue.onChanged += (oldValue, newValue) =>
                    {
                        if (onDataValueChanged != null)
                            onDataValueChanged(oldValue, newValue);
                    };
                    DataValue.onAssigned += (oldValue, newValue) =>
                    {
                        if (onDataValueAssigned != null)
                            onDataValueAssigned(oldValue, newValue);
                    };
                }

                Default = defaultValue;

                defaultChanged = true;
            }

            public TValue Default { get; private set; }

            public event Action<TValue, TValue> onDefaultChanged;
            public event Action<TValue, TValue> onDataValueChanged;
            public event Action<TValue, TValue> onDataValueAssigned;

            /// <summary>
            /// Assigned is read on every access, so the wrapper switches between node value and
            /// default as soon as the node's assignment state changes.
            /// </summary>
            private bool DataAssigned
            {
                get { return DataValue != null && DataValue.Assigned; }
            }

            /// <summary>
            /// With an assigned node value this defers to the node's own change flag; otherwise it
            /// returns the pending default flag once and clears it, so a second call with no
            /// UpdateDefault in between returns false.
            /// </summary>
            public bool AcquireDataChanged()
            {
                if (DataAssigned)
                    return DataValue.AcquireChanged();

                var changed = defaultChanged;

                defaultChanged = false;

                return changed;
            }

            public TValue Value
            {
                get
                {
                    if (DataAssigned)
                        return DataValue.Value;

                    return Default;
                }
            }

            /// <summary>
            /// Ignored while the node value is assigned, and ignored when the new default equals
            /// the current one. onDefaultChanged fires before Default is replaced, so handlers
            /// still see the old value through Default.
            /// </summary>
            public void UpdateDefault(TValue defaultValue)
            {
                if (!DataAssigned)
                {
                    if (!Default.Equals(defaultValue))
                    {
                        if (onDefaultChanged != null)
                            onDefaultChanged(Default, defaultValue);

                        Default = defaultValue;

                        defaultChanged = true;
                    }
                }
            }
        }

        public class BooleanValue : ElementValue<bool>
        {
            public BooleanValue(UiDataStorageNode.BooleanValue data, bool defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class RectangleValue : ElementValue<Rect>
        {
            public RectangleValue(UiDataStorageNode.RectangleValue data, Rect defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class Vector3Value : ElementValue<Vector3>
        {
            public Vector3Value(UiDataStorageNode.Vector3Value data, Vector3 defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class ColourValue : ElementValue<Color>
        {
            public ColourValue(UiDataStorageNode.ColourValue data, Color defaultValue) : base(data, defaultValue)
            {
            }
        }


        public class StringValue : ElementValue<string>
        {
            public StringValue(UiDataStorageNode.StringValue data, string defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class LocalisationValue : ElementValue<LocalisationString>
        {
            public LocalisationValue(UiDataStorageNode.LocalisationValue data, string defaultValue) : base(
                data, defaultValue)
            {
                // data is dereferenced here, so unlike the other wrappers this one needs a
                // non-null node value; the default is initialised with that value's Converter.
                Default.Initialise(data.Converter);
            }
        }

        public class SpriteValue : ElementValue<Sprite>
        {
            public SpriteValue(UiDataStorageNode.SpriteValue data, Sprite defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class SpriteArrayValue : ElementValue<Sprite[]>
        {
            public SpriteArrayValue(UiDataStorageNode.SpriteArrayValue data, Sprite[] defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class TextureValue : ElementValue<Texture>
        {
            public TextureValue(UiDataStorageNode.TextureValue data, Texture defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class MaterialValue : ElementValue<Material>
        {
            public MaterialValue(UiDataStorageNode.MaterialValue data, Material defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class PrefabValue : ElementValue<GameObject>
        {
            public PrefabValue(UiDataStorageNode.PrefabValue data, GameObject defaultValue) :
                base(data, defaultValue)
            {
            }
        }

        public class FloatValue : ElementValue<float>
        {
            public FloatValue(UiDataStorageNode.FloatValue data, float defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class IntegerValue : ElementValue<int>
        {
            public IntegerValue(UiDataStorageNode.IntegerValue data, int defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class FontValue : ElementValue<Font>
        {
            public FontValue(UiDataStorageNode.FontValue data, Font defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class TextMeshProFontValue : ElementValue<TMPro.TMP_FontAsset>
        {
            public TextMeshProFontValue(UiDataStorageNode.TextMeshProFontValue data, TMPro.TMP_FontAsset defaultValue) : base(data, defaultValue)
            {
            }
        }

        public class EnumerationValue<TEnumeration> : ElementValue<TEnumeration>
        {
            public EnumerationValue(UiDataStorageNode.EnumerationValue<TEnumeration> data, TEnumeration defaultValue) : base(data, defaultValue)
            {
            }
        }

        /// <summary>
        /// OnUpdate reads this node's AnimatorReferenceCount every frame, so it must be non-null
        /// once updates are registered.
        /// </summary>
        public abstract UiDataStorageNode Node { get; }

        /// <summary>
        /// Subclasses cast the given node to their own node type and store it; Setup checks it
        /// later.
        /// </summary>
        public abstract void Register(UiDataStorageNode node);

        /// <summary>
        /// When true, Start calls RegisterObservers instead of registering for per-frame updates,
        /// and Refresh then runs on value change events and on enable.
        /// </summary>
        protected virtual bool useObservers
        {
            get { return false; }
        }

        /// <summary>
        /// Set only after Setup succeeds in Start; OnEnable, OnDisable and OnDestroy skip their
        /// work until then, so the OnEnable that Unity sends before Start never reaches
        /// uninitialised values.
        /// </summary>
        protected bool WasSetup { get; set; }

        protected virtual void OnAnimate()
        {
        }

        protected abstract void Refresh();

        protected virtual void Shutdown()
        {
        }

        /// <summary>
        /// Returns false when required references are missing; Start then disables the component.
        /// </summary>
        protected abstract bool Setup();

        /// <summary>
        /// Runs every frame while registered; OnAnimate runs only when the node reports at least
        /// one animator reference, and Updating is always returned so the registration stays.
        /// </summary>
        public override UpdateState OnUpdate()
        {
            if (Node.AnimatorReferenceCount > 0)
                OnAnimate();

            Refresh();
            return UpdateState.Updating;
        }

        protected virtual void RegisterForUpdate()
        {
            RegisterForUpdate(UpdateType.Update);
        }

        protected virtual void UnregisterForUpdate()
        {
            UnregisterForUpdate(UpdateType.Update);
        }

        /// <summary>
        /// Registration and WasSetup are set before the first Refresh, so the element shows current
        /// data at once.
        /// </summary>
        protected virtual void Start()
        {
            if (Setup())
            {
                if (useObservers)
                    RegisterObservers();
                else
                    RegisterForUpdate();

                WasSetup = true;

                Refresh();
            }
            else
                this.enabled = false;
        }

        /// <summary>
        /// After setup, a re-enabled per-frame component registers again, and every component
        /// refreshes to catch up on changes made while it was disabled; observer subscriptions are
        /// kept across disable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (WasSetup)
            {
                if (!useObservers)
                    RegisterForUpdate();

                Refresh();
            }
        }

        /// <summary>
        /// Observers are not removed here, so observing components keep receiving Refresh calls
        /// while disabled.
        /// </summary>
        protected override void OnDisable()
        {
            if (WasSetup && !useObservers)
                UnregisterForUpdate();

            base.OnDisable();
        }

        /// <summary>
        /// Observers are removed and Shutdown runs only here, and only after a successful Setup.
        /// </summary>
        public override void OnDestroy()
        {
            if (WasSetup)
            {
                if (useObservers)
                    UnregisterObservers();

                Shutdown();
            }

            base.OnDestroy();
        }

        public virtual void OnEditorRefresh()
        {
        }

        /// <summary>
        /// In edit mode this registers the element with UiPanel and lets subclasses preview through
        /// OnEditorRefresh; in play mode it does nothing.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (!Application.isPlaying)
            {
                UiPanel.RegisterElement(this);

                OnEditorRefresh();
            }
        }

        /// <summary>
        /// Target of RegisterForObservation; the old and new values are ignored and the whole
        /// element is refreshed.
        /// </summary>
        protected virtual void OnDataValueChanged<TValue>(TValue oldValue, TValue newValue)
        {
            Refresh();
        }

        protected virtual void RegisterObservers()
        {
        }

        protected virtual void UnregisterObservers()
        {
        }

        /// <summary>
        /// Subscribes only to node value changes; a default replaced through UpdateDefault does not
        /// trigger a refresh.
        /// </summary>
        protected void RegisterForObservation<TValue>(ElementValue<TValue> dataValue)
        {
            dataValue.onDataValueChanged += OnDataValueChanged;
        }

        protected void UnregisterForObservation<TValue>(ElementValue<TValue> dataValue)
        {
            dataValue.onDataValueChanged -= OnDataValueChanged;
        }

        private readonly ProfilerSampleGroup onUpdateProfiler = new ProfilerSampleGroup(".OnUpdate()");
    }
}
