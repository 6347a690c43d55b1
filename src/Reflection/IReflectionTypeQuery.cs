using System.Reflection;
using Lanvivia.Collections.Generic;

namespace Lanvivia.Reflection
{
    /// <summary>
    /// Chooses members of a type by a rule; its result lists them.
    /// </summary>
    public interface IReflectionTypeQuery
    {
        IReflectionTypeResult result { get; }
    }

    /// <summary>
    /// The fields and properties a query chose.
    /// </summary>
    public interface IReflectionTypeResult
    {
        IEnumerable<FieldInfo> fields { get; }

        IEnumerable<PropertyInfo> properties { get; }
    }
}
