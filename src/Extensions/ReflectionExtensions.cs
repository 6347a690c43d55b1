/*
 * Tests whether a type implements an interface; a type argument that is not an interface always
 * gives false.
 */
using System;

namespace Lanvivia.Extensions
{
    public static class ReflectionExtensions
    {
        public static bool ImplementsInterface<TInterface>(this Type type)
        {
            return typeof(TInterface).IsInterface && typeof(TInterface).IsAssignableFrom(type);
        }
    }
}
