/*
 * Builds a new ReflectionTypeResult on each read of result, from GetSerialisableFields and
 * GetSerialisableProperties on objectType with BindingFlags.Default. Nothing is cached, so every
 * read repeats the reflection.
 */
using System;
using System.Reflection;

namespace Lanvivia.Reflection
{
    /// <summary>
    /// Finds the members of objectType that the project's serialisation rules include.
    /// </summary>
    public class SerialisableTypeQuery : BaseReflectionTypeQuery
    {
        public SerialisableTypeQuery(Type objectType) : base(objectType)
        {
        }

        public override IReflectionTypeResult result
        {
            get
            {
                FieldInfo[] fieldInfos = objectType.GetSerialisableFields(BindingFlags.Default);
                PropertyInfo[] propertyInfos = objectType.GetSerialisableProperties(BindingFlags.Default);

                return new ReflectionTypeResult(objectType, fieldInfos, propertyInfos);
            }
        }
    }
}
