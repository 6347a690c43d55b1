using System;

namespace Lanvivia
{
    /// <summary>
    /// Leaves a field or property out of the project's serialisation and debug text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerialiseIgnoreAttribute : Attribute
    {
    }
}
