using System;

namespace Lanvivia
{
    /// <summary>
    /// Puts a field or property into the project's serialisation and debug text whatever its access, and is needed on every member of an opt-in type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerialiseIncludeAttribute : Attribute
    {
    }
}
