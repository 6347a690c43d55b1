using System;

namespace Lanvivia
{
    /// <summary>
    /// Serialises only the members marked with SerialiseInclude.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class SerialiseOptInAttribute : Attribute
    {
    }
}
