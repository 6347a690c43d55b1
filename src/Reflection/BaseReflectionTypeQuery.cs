/*
 * Base for reflection queries: keeps the type to inspect, fixed at construction, and leaves the
 * result to subclasses.
 */
using System;

namespace Lanvivia.Reflection
{
    public abstract class BaseReflectionTypeQuery : IReflectionTypeQuery
    {
        public Type objectType { get; private set; }
        public abstract IReflectionTypeResult result { get; }

        protected BaseReflectionTypeQuery(Type objectType)
        {
            this.objectType = objectType;
        }
    }
}
