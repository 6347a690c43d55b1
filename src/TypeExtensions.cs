using System;
using System.Linq;
using System.Reflection;

namespace Lanvivia
{
    /// <summary>
    /// The project's serialisation rules: public instance members and members marked
    /// SerialiseInclude, without those marked SerialiseIgnore; a SerialiseOptIn type has only its
    /// included members. Extra binding flags widen the members searched.
    /// </summary>
    public static class TypeExtensions
    {
        private const BindingFlags memberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static bool IsSerialisable(Type type, MemberInfo member, bool isPublic, BindingFlags extraBindingFlags)
        {
            if (member.IsDefined(typeof(SerialiseIgnoreAttribute), true))
            {
                return false;
            }

            if (member.IsDefined(typeof(SerialiseIncludeAttribute), true))
            {
                return true;
            }

            bool visible = isPublic || (extraBindingFlags & BindingFlags.NonPublic) != 0;
            return visible && !type.IsDefined(typeof(SerialiseOptInAttribute), true);
        }

        public static FieldInfo[] GetSerialisableFields(this Type type, BindingFlags extraBindingFlags)
        {
            return type.GetFields(memberFlags)
                .Where(field => IsSerialisable(type, field, field.IsPublic, extraBindingFlags))
                .ToArray();
        }

        public static PropertyInfo[] GetSerialisableProperties(this Type type, BindingFlags extraBindingFlags)
        {
            return type.GetProperties(memberFlags)
                .Where(property => property.GetIndexParameters().Length == 0 && property.GetMethod != null)
                .Where(property => IsSerialisable(type, property, property.GetMethod.IsPublic, extraBindingFlags))
                .ToArray();
        }

        /// <summary>
        /// The fields the binding flags find that carry the attribute, inherited ones included.
        /// </summary>
        public static FieldInfo[] GetFieldsWithAttribute(this Type type, Type attributeType, BindingFlags bindingFlags)
        {
            return type.GetFields(bindingFlags).Where(field => field.IsDefined(attributeType, true)).ToArray();
        }

        public static PropertyInfo[] GetPropertiesWithAttribute(this Type type, Type attributeType, BindingFlags bindingFlags)
        {
            return type.GetProperties(bindingFlags).Where(property => property.IsDefined(attributeType, true)).ToArray();
        }

        /// <summary>
        /// A class or struct that can be constructed and is assignable to the given type; open
        /// generic types only when asked for.
        /// </summary>
        public static bool IsConcreteImplementation(this Type type, Type typeToImplement, bool includeGenerics)
        {
            return !type.IsAbstract && !type.IsInterface && typeToImplement.IsAssignableFrom(type)
                && (includeGenerics || !type.ContainsGenericParameters);
        }
    }
}
