/*
 * Defines the base for nodes kept in a UI data storage asset, along with the value holders those
 * nodes expose as fields. Each DataValue takes its value from a runtime assignment first, then
 * from an assigned reference node, then from a serialised constant. It raises events when it is
 * assigned or when its value changes. A ReferenceMap pairs original nodes with replacement nodes,
 * and RemapReferences and RemapReference redirect animator lists and value references through it.
 * The base node registers with its animators in OnInitialise and unregisters in OnShutdown, which
 * also fires shutdownEvent once.
 */
namespace Lanvivia.Ui
{
    using Lanvivia.AssetManagement;
    using Lanvivia.Collections.Generic;
    using Lanvivia.DataManagement;
    using Lanvivia.RuntimeFiltering;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    using Object = UnityEngine.Object;
    using Lanvivia.Localisation;
    using UnityEngine.Serialization;
    using TMPro;

    /// <summary>
    /// A node's identity is its identifier string: StorageIdentifier returns it and Matches
    /// compares it, so two distinct node objects with equal identifiers match.
    /// </summary>
    public abstract class UiDataStorageNode : DataStorageNode, ExtendedSerialisationBehaviour.ISerialisationControl
    {
        /// <summary>
        /// Value checks its sources in this order: a runtime value set through the setter, then an
        /// assigned reference node, then the serialised constant. With none of them, reading Value
        /// throws, and Assigned lets callers test for that first.
        /// </summary>
        public abstract class DataValue<TValue> : IDataValue
        {
            [SerializeField]
            protected TValue currentValue;
            /// <summary>
            /// The flag, not the value, records whether a runtime value is present, because
            /// default(TValue), such as false or 0, is a legitimate assignment.
            /// </summary>
            [SerializeField]
            private bool currentValueSet;
            [SerializeField]
            protected TValue constantValue;
            [SerializeField]
            private bool constantValueSet;

            /// <summary>
            /// Starts true, so the first AcquireChanged call returns true even if nothing was ever
            /// assigned.
            /// </summary>
            private bool changed = true;

            /// <summary>
            /// onAssigned fires on every assignment, including one with an equal value, while
            /// onChanged fires only when the value differs; both receive (previous, new).
            /// </summary>
            public event Action<TValue, TValue> onAssigned;
            public event Action<TValue, TValue> onChanged;

            /// <summary>
            /// Compares against currentValue with Equals, so reference types use their own
            /// equality, and null matches only null. Assign calls it after currentValue already
            /// holds the new value, so it effectively tests the previous value against the new one.
            /// </summary>
            private bool SameValue(TValue value)
            {
                return (value == null && currentValue == null) || (value != null && value.Equals(currentValue));
            }

            private void Assign(TValue value)
            {
                TValue previousValue = currentValue;
                currentValue = value;

                if (onAssigned != null)
                    onAssigned(previousValue, currentValue);

                if (!SameValue(previousValue))
                {
                    changed = true;

                    if (onChanged != null)
                        onChanged(previousValue, currentValue);
                }
            }

            /// <summary>
            /// Only a runtime value is cleared; the constant and the reference stay, so Value then
            /// falls back to them. The default is assigned before the flag is cleared, so handlers
            /// that read Value during the events see default(TValue).
            /// </summary>
            public void Unset()
            {
                if (currentValueSet)
                {
                    Assign(default(TValue));
                    currentValueSet = false;
                }
            }

            /// <summary>
            /// Tests the same three sources that Value checks, so when Assigned is true, reading
            /// Value does not reach the throw.
            /// </summary>
            public virtual bool Assigned
            {
                get { return currentValueSet || constantValueSet || (Reference != null && Reference.Assigned); }
            }

            /// <summary>
            /// Reads the flag and clears it, so when two callers poll the same value, only the
            /// first sees a given change. Example: assign 3, then 5, then call twice: the calls
            /// return true, then false.
            /// </summary>
            public virtual bool AcquireChanged()
            {
                bool result = changed;
                changed = false;

                return result;
            }

            public virtual TValue Value
            {
                get
                {
                    if(currentValueSet)
                    {
                        // Already Assigned!
                        return currentValue;
                    }
                    else if(Reference != null && Reference.Assigned)
                    {
                        // Use Referenced value
                        return Reference.AssignedValue;
                    }
                    else if(constantValueSet)
                    {
                        // Use Constant element
                        return constantValue;
                    }
                    
                    throw new InvalidOperationException("Value has not been set. Either use the element's default value or check the value of 'Assigned' to see is a value is set");
                }
                set
                {
                    // The flag is set before Assign so that event handlers reading Value get the
                    // new runtime value rather than a fallback.
                    currentValueSet = true;
                    Assign(value);
                }
            }

            /// <summary>
            /// Each concrete holder returns its own serialised reference field, typed to the
            /// matching value node; null means there is no reference.
            /// </summary>
            protected abstract UiDataStorageNodeValue<TValue> Reference { get; }

            public abstract void RemapReference(ReferenceMap referenceMap);
        }

        public class ReferenceMap
        {
            /// <summary>
            /// Keys are original nodes and values are their replacements; RemappedNodes lists the
            /// replacements.
            /// </summary>
            private Dictionary<UiDataStorageNode, UiDataStorageNode> map = new Dictionary<UiDataStorageNode, UiDataStorageNode>();

            public IEnumerable<UiDataStorageNode> RemappedNodes { get { return map.Values; } }

            public void AddMapping(UiDataStorageNode originalNode, UiDataStorageNode remapNode)
            {
                map.Add(originalNode, remapNode);
            }

            /// <summary>
            /// Returns the mapped replacement, or the argument unchanged when it is null or
            /// unmapped. The cast requires the mapped node to be a TNode.
            /// </summary>
            public TNode Remap<TNode>(TNode originalNode) where TNode : UiDataStorageNode
            {
                UiDataStorageNode remappedNode;
                if (originalNode != null && map.TryGetValue(originalNode, out remappedNode))
                    return (TNode)remappedNode;

                return originalNode;
            }

            /// <summary>
            /// Rewrites the caller's variable in place and returns true only when a mapping exists;
            /// a null or unmapped node is left as is and the method returns false. The
            /// RemapReference overrides use it this way on their reference fields.
            /// </summary>
            public bool TryRemap<TNode>(ref TNode originalNode) where TNode : UiDataStorageNode
            {
                UiDataStorageNode remappedNode;
                if (originalNode != null && map.TryGetValue(originalNode, out remappedNode))
                {
                    originalNode = (TNode)remappedNode;
                    return true;
                }

                return false;
            }
        }

        public enum ActionState
        {
            /// <summary>
            /// The operation should continue
            /// </summary>
            Continue,
            /// <summary>
            /// The operation should end
            /// </summary>
            Stop
        }

        public interface IDataValue
        {
            /// <summary>
            /// Remaps the reference from the value in the parameter
            /// </summary>
            void RemapReference(ReferenceMap referenceMap);
            bool AcquireChanged();
        }

        public interface IShaderName
        {
            string ShaderName { get; }
        }

        /// <summary>
        /// The concrete holders differ only in TValue and in the type of their serialised reference
        /// node. Being [Serializable], each one has its flags, constant and reference stored inline
        /// in the owning node.
        /// </summary>
        [Serializable]
        public class BooleanValue : DataValue<bool>
        {
            [SerializeField]
            protected UiDataStorageNodeBooleanValue referenceValue;

            protected override UiDataStorageNodeValue<bool> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        /// <summary>
        /// Adds a serialised shader property name to a DataValue; the two concrete shader holders
        /// supply the typed reference.
        /// </summary>
        public abstract class ShaderValue<TValue> : DataValue<TValue>, IShaderName
        {
            [SerializeField]
            protected string shaderName;

            public string ShaderName { get { return shaderName; } }
        }

        [Serializable]
        public class ColourShaderValue : ShaderValue<Color>
        {
            [SerializeField]
            protected UiDataStorageNodeColourValue referenceValue;

            protected override UiDataStorageNodeValue<Color> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class FloatShaderValue : ShaderValue<float>
        {
            [SerializeField]
            protected UiDataStorageNodeFloatValue referenceValue;

            protected override UiDataStorageNodeValue<float> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class RectangleValue : DataValue<Rect>
        {
            [SerializeField]
            protected UiDataStorageNodeRectangleValue referenceValue;

            protected override UiDataStorageNodeValue<Rect> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }
    
        [Serializable]
        public class Vector3Value : DataValue<Vector3>
        {
            [SerializeField]
            protected UiDataStorageNodeVector3Value referenceValue;

            protected override UiDataStorageNodeValue<Vector3> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class StringValue : DataValue<string>
        {
            [SerializeField]
            protected UiDataStorageNodeStringValue referenceValue;

            protected override UiDataStorageNodeValue<string> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }

            /// <summary>
            /// Goes through the Value setter, so the empty string counts as a runtime value and
            /// overrides both the reference and the constant.
            /// </summary>
            public void SetEmpty()
            {
                Value = string.Empty;
            }
        }
        
        [Serializable]
        public class IntegerValue : DataValue<int>
        {
            [SerializeField]
            protected UiDataStorageNodeIntegerValue referenceValue;

            protected override UiDataStorageNodeValue<int> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }
        
        [Serializable]
        public class LocalisationValue : DataValue<LocalisationString>
        {
            [SerializeField]
            protected UiDataStorageNodeLocalisationValue referenceValue;

            /// <summary>
            /// Both fields start as non-null instances so that Initialise can call into them
            /// without null checks.
            /// </summary>
            public LocalisationValue()
            {
                constantValue = new LocalisationString((string)null);
                currentValue = new LocalisationString((string)null);
            }

            public ILocalisationConverter Converter { get; private set; }

            protected override UiDataStorageNodeValue<LocalisationString> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }

            /// <summary>
            /// Stores the converter and hands it to the constant, current and referenced values.
            /// The Value setter builds new instances with Converter, which stays null until this
            /// method has run.
            /// </summary>
            public void Initialise(ILocalisationConverter localisationConverter)
            {
                Converter = localisationConverter;

                constantValue.Initialise(Converter);
                currentValue.Initialise(Converter);

                if (referenceValue != null)
                    referenceValue.Initialise(Converter);
            }
                
            public override LocalisationString Value
            {
                get { return base.Value; }
                set
                {
                    // The same instance is kept and the incoming key copied into it, so holders of
                    // that instance see the new key. A copy of the old key stands in as the
                    // previous value, so that a new key is reported as a change.
                    LocalisationString keptValue = currentValue ?? new LocalisationString(Converter, value.Key);
                    // Assign reads currentValue as its previous value. SameValue therefore
                    // compares keptValue, which now holds the incoming key, against this copy.
                    // Example: key a then key b compares b with a copy of a, and onChanged fires.
                    currentValue = new LocalisationString(Converter, keptValue.Key);
                    keptValue.Copy(value);

                    base.Value = keptValue;
                }
            }
        }
        [Serializable]
        public class ColourValue : DataValue<Color>
        {
            [SerializeField]
            protected UiDataStorageNodeColourValue referenceValue;

            protected override UiDataStorageNodeValue<Color> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class SpriteValue : DataValue<Sprite>
        {
            [SerializeField]
            protected UiDataStorageNodeSpriteValue referenceValue;

            protected override UiDataStorageNodeValue<Sprite> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class SpriteArrayValue : DataValue<Sprite[]>
        {
            [SerializeField]
            protected UiDataStorageNodeSpriteArrayValue referenceValue;

            protected override UiDataStorageNodeValue<Sprite[]> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }
        [Serializable]
        public class TextureValue : DataValue<Texture>
        {
            [SerializeField]
            protected UiDataStorageNodeTextureValue referenceValue;

            protected override UiDataStorageNodeValue<Texture> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class MaterialValue : DataValue<Material>
        {
            [SerializeField]
            protected UiDataStorageNodeMaterialValue referenceValue;

            protected override UiDataStorageNodeValue<Material> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class PrefabValue : DataValue<GameObject>
        {
            [SerializeField]
            protected UiDataStorageNodePrefabValue referenceValue;

            protected override UiDataStorageNodeValue<GameObject> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class FloatValue : DataValue<float>
        {
            [SerializeField]
            protected UiDataStorageNodeFloatValue referenceValue;

            protected override UiDataStorageNodeValue<float> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class FontValue : DataValue<Font>
        {
            [SerializeField]
            protected UiDataStorageNodeFontValue referenceValue;

            protected override UiDataStorageNodeValue<Font> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class TextMeshProFontValue : DataValue<TMP_FontAsset>
        {
            [SerializeField]
            protected UiDataStorageNodeTextMeshProFontValue referenceValue;

            protected override UiDataStorageNodeValue<TMP_FontAsset> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        /// <summary>
        /// Adds nothing to DataValue; it serves as a common base for the enum-typed holders.
        /// </summary>
        public abstract class EnumerationValue<TEnumeration> : DataValue<TEnumeration>
        {

        }

        [Serializable]
        public class FontStyleValue : EnumerationValue<FontStyle>
        {
            [SerializeField]
            protected UiDataStorageNodeFontStyleValue referenceValue;

            protected override UiDataStorageNodeValue<FontStyle> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class TextMeshProFontStyleValue : EnumerationValue<FontStyles>
        {
            [SerializeField]
            protected UiDataStorageNodeTextMeshProFontStyleValue referenceValue;

            protected override UiDataStorageNodeValue<FontStyles> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        [Serializable]
        public class TextAnchorValue : EnumerationValue<TextAnchor>
        {
            [SerializeField]
            protected UiDataStorageNodeTextAnchorValue referenceValue;

            protected override UiDataStorageNodeValue<TextAnchor> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }

        public event Action shutdownEvent;

        [DataStorageNodeIdentifier]
        public string identifier;

        /// <summary>
        /// Not serialised; it only affects GetDisplayName.
        /// </summary>
        [NonSerialized]
        public string customIdentifier;

        /// <summary>
        /// Animators that this node registers with in OnInitialise. It starts as an empty array
        /// rather than null, so the loops over it need no null check.
        /// </summary>
        [SerializeField]
        protected UiDataStorageNodeAnimate[] animatorList = new UiDataStorageNodeAnimate[0];

        public bool AllowPrefabReferences { get { return DataStorageAsset.AllowPrefabReferences; } }

        /// <summary>
        /// Counts StartAnimator calls that no StopAnimator has yet matched; animators raise it only
        /// while they are playing forward or backward.
        /// </summary>
        public int AnimatorReferenceCount { get; private set; }

        /// <summary>
        /// These accessors chain through asset, which must be a UiDataStorageAsset or the cast
        /// throws. Its Manager must be set before Manager or LocalisationConverter is read.
        /// </summary>
        public UiDataStorageAsset DataStorageAsset { get { return (UiDataStorageAsset)asset; } }

        public UiManager Manager { get { return DataStorageAsset.Manager; } }

        public ILocalisationConverter LocalisationConverter { get { return Manager.LocalisationConverter; } }

        public override string StorageIdentifier
        {
            get { return identifier; }
        }

        public bool Matches(UiDataStorageNode other)
        {
            return identifier == other.identifier;
        }

        /// <summary>
        /// Adds this node to each listed animator's affected list. That list is created in the
        /// animator's own OnInitialise, so the animator must be initialised first.
        /// </summary>
        public virtual void OnInitialise()
        {
            foreach (UiDataStorageNodeAnimate animator in animatorList)
                animator.RegisterAffectedNode(this);
        }

        /// <summary>
        /// Leaves every animator first, then invokes shutdownEvent once and clears it, so a later
        /// shutdown does not rerun earlier handlers.
        /// </summary>
        public virtual void OnShutdown()
        {
            foreach(UiDataStorageNodeAnimate animator in animatorList)
                animator.UnregisterAffectedNode(this);

            if(shutdownEvent != null)
            {
                shutdownEvent();
                shutdownEvent = null;
            }
        }

        /// <summary>
        /// The default does nothing; the map is passed by ref so that an override can replace it.
        /// </summary>
        public virtual void OnAddNode(ref ReferenceMap referenceMap)
        {

        }

        public virtual void OnRemoveNode()
        {

        }

        /// <summary>
        /// Paired with StopAnimator. The animator calls StopAnimator only after it has started,
        /// which keeps the count balanced.
        /// </summary>
        public void StartAnimator()
        {
            ++AnimatorReferenceCount;
        }

        public void StopAnimator()
        {
            --AnimatorReferenceCount;
        }

        /// <summary>
        /// Replaces each animator entry in place with its mapped replacement; null and unmapped
        /// entries stay as they are.
        /// </summary>
        public virtual void RemapReferences(ReferenceMap referenceMap)
        {
            int count = animatorList.Length;
            for (int i = 0; i < count; ++i)
                animatorList[i] = referenceMap.Remap(animatorList[i]);
        }

        /// <summary>
        /// Ignores index and nodeList. Example: identifier "menu" with customIdentifier "left"
        /// gives "menu[left]"; with no custom identifier, the result is just "menu".
        /// </summary>
        public override string GetDisplayName(int index, DataStorageNode[] nodeList)
        {
            return StorageIdentifier + (!string.IsNullOrEmpty(customIdentifier) ? "[" + customIdentifier + "]" : string.Empty);
        }
    }
}
