/*
 * Reflection query that finds the fields and properties of a type carrying a given attribute,
 * filtered by binding flags. Instances come only from the Create overloads because the constructor
 * is private; reading result runs the search and returns a ReflectionTypeResult.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Lanvivia.Reflection
{
    public class AttributeBindingTypeQuery : BaseReflectionTypeQuery
    {
        public readonly Type attributeType;
        public readonly BindingFlags bindingFlags;

        private AttributeBindingTypeQuery(Type objectType, Type attributeType, BindingFlags bindingFlags) : base(objectType)
        {
            this.attributeType = attributeType;
            this.bindingFlags = bindingFlags;
        }

        public override IReflectionTypeResult result
        {
            // Nothing is cached, so every read of result repeats the reflection search.
            get            
            {
                IEnumerable<FieldInfo> fieldInfos = objectType.GetFieldsWithAttribute(attributeType, bindingFlags);
                IEnumerable<PropertyInfo> propertyInfos = objectType.GetPropertiesWithAttribute(attributeType, bindingFlags);

                return new ReflectionTypeResult(objectType, fieldInfos, propertyInfos);
            }
        }

        public static AttributeBindingTypeQuery Create(Type objectType, Type attributeType, BindingFlags bindingFlags)
        {
            return new AttributeBindingTypeQuery(objectType, attributeType, bindingFlags);
        }

        public static AttributeBindingTypeQuery Create<TAttribute>(Type objectType, BindingFlags bindingFlags) where TAttribute : Attribute
        {
            // The generic form takes the attribute type from its type argument, which the
            // constraint limits to Attribute subclasses.
            Type attributeType = typeof(TAttribute);
            return new AttributeBindingTypeQuery(objectType, attributeType, bindingFlags);
        }
    }
}
