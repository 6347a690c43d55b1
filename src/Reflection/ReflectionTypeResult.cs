/*
 * Holds the fields and properties that a reflection query picked for objectType. Each standard
 * sequence is wrapped in EnumerableWrapper, so callers see the Lanvivia IEnumerable type that
 * IReflectionTypeResult exposes.
 */
using System;
using System.Reflection;
using Lanvivia.Collections.Generic;

namespace Lanvivia.Reflection
{
    public class ReflectionTypeResult : IReflectionTypeResult
    {
        public Type objectType { get; private set; }

        public IEnumerable<FieldInfo> fields { get; private set; }

        public IEnumerable<PropertyInfo> properties { get; private set; }

        public ReflectionTypeResult(Type objectType, System.Collections.Generic.IEnumerable<FieldInfo> fields, System.Collections.Generic.IEnumerable<PropertyInfo> properties)
        {
            this.objectType = objectType;
            this.fields = new EnumerableWrapper<FieldInfo>(fields);
            this.properties = new EnumerableWrapper<PropertyInfo>(properties);
        }
    }
}
