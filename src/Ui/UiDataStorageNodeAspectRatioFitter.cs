/*
 * Node exposing an aspect mode and an aspect ratio as values. Each can come from a runtime
 * assignment, a referenced value node or a constant.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public class UiDataStorageNodeAspectRatioFitter : UiDataStorageNode
    {
        /// <summary>
        /// Follows the pattern of the other value holders, with UiDataStorageNodeAspectModeValue as
        /// its reference type.
        /// </summary>
        [System.Serializable]
        public class AspectModeValue : UiDataStorageNode.EnumerationValue<AspectRatioFitter.AspectMode>
        {
            [SerializeField]
            protected UiDataStorageNodeAspectModeValue referenceValue;

            protected override UiDataStorageNodeValue<AspectRatioFitter.AspectMode> Reference
            {
                get { return referenceValue; }
            }

            public override void RemapReference(ReferenceMap referenceMap)
            {
                referenceMap.TryRemap(ref referenceValue);
            }
        }
        
        public AspectModeValue aspectMode;
        public FloatValue aspectRatio;
    }
}
