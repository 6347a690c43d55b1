/*
 * Abstract scriptable base for one stored node, plus attributes that describe where a node type's
 * fields come from. The attributes hold no logic; each stores its constructor arguments in
 * readonly fields for code that reads them by reflection. Concrete node types must supply a
 * storage identifier and a display name, which may depend on the node's index in a list.
 */
using System;
using UnityEngine;

namespace Lanvivia.DataManagement
{
    public abstract class DataStorageNode : UnityScriptableObject
    {
        /// <summary>
        /// Most attributes here derive from this class, so a lookup for SourceAttribute finds those
        /// together. It has no AttributeUsage, so it may be applied to any target.
        /// </summary>
        public class SourceAttribute : Attribute
        {
            public SourceAttribute()
            {
            }
        }

        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
        public class SheetAttribute : SourceAttribute
        {
            public readonly string Name;

            public SheetAttribute(string sheetName)
            {
                Name = sheetName;
            }
        }

        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
        public class SheetConditionAttribute : SheetAttribute
        {
            public readonly string Condition;
            public readonly string Query;

            public SheetConditionAttribute(string sheetName, string selectCondition, string groupOrderQuery = null) :
                base(sheetName)
            {
                Condition = selectCondition;
                Query = groupOrderQuery;
            }
        }

        /// <summary>
        /// Both ends are optional and default to null. ColumnRange("en-GB") sets StartColumn and
        /// leaves EndColumn null.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
        public class ColumnRangeAttribute : SourceAttribute
        {
            public readonly string StartColumn;
            public readonly string EndColumn;

            public ColumnRangeAttribute(string startColumnId = null, string endColumnId = null)
            {
                StartColumn = startColumnId;
                EndColumn = endColumnId;
            }
        }

        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
        public class SheetGroupAttribute : SheetAttribute
        {
            public readonly string Column;
            public readonly string SecondaryColumn;

            public SheetGroupAttribute(string sheetName, string groupColumnName, string secondaryColumnName) : base(sheetName)
            {
                Column = groupColumnName;
                SecondaryColumn = secondaryColumnName;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class ColumnAttribute : SourceAttribute
        {
            public readonly string Column;

            public ColumnAttribute(string columnId)
            {
                Column = columnId;
            }
        }

        /// <summary>
        /// Derives from System.Attribute, not SourceAttribute, so a lookup for SourceAttribute does
        /// not return it. PreserveCaseAttribute and SingleElementAttribute are the same in this
        /// respect.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class PrefixAttribute : System.Attribute
        {
            public readonly string Prefix;

            public PrefixAttribute(string valuePrefix)
            {
                Prefix = valuePrefix;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class PreserveCaseAttribute : Attribute
        {
            public PreserveCaseAttribute()
            {
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class ColumnNameAttribute : SourceAttribute
        {
            public ColumnNameAttribute()
            {
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class ColumnValueAttribute : SourceAttribute
        {
            public ColumnValueAttribute()
            {
            }
        }

        /// <summary>
        /// selectCondition is optional here, while QueryAttribute requires it.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class SelectColumnAttribute : SourceAttribute
        {
            public readonly string Sheet;
            public readonly string Column;
            public readonly string Condition;

            public SelectColumnAttribute(string sheetName, string columnId, string selectCondition = null)
            {
                Sheet = sheetName;
                Column = columnId;
                Condition = selectCondition;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class QueryAttribute : SourceAttribute
        {
            public readonly string Sheet;
            public readonly string Column;
            public readonly string Condition;

            public QueryAttribute(string sheetName, string columnId, string selectCondition)
            {
                Sheet = sheetName;
                Column = columnId;
                Condition = selectCondition;
            }
        }

        /// <summary>
        /// Has no AttributeUsage, so it is allowed on any target.
        /// </summary>
        public class SingleElementAttribute : Attribute
        {
            public SingleElementAttribute()
            {
            }
        }

        [HideInInspector]
        [SerialiseIgnore]
        public DataStorageAsset asset;

        protected DataStorageNode()
        {
        }

        /// <summary>
        /// LocalisationDataStorageNode and MetaDataStorageNode both return the runtime type name.
        /// </summary>
        [SerialiseIgnore]
        public abstract string StorageIdentifier { get; }

        /// <summary>
        /// Receives the node's index and the whole list. LocalisationDataStorageNode ignores both
        /// and returns its key.
        /// </summary>
        public abstract string GetDisplayName(int index, DataStorageNode[] nodeList);

        /// <summary>
        /// Empty virtual hook. Unity calls OnValidate in the editor when a serialized value
        /// changes, and subclasses can override it.
        /// </summary>
        protected virtual void OnValidate()
        {
        }
    }
}
