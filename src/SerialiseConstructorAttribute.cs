using System;

/// <summary>
///     Specifies that the assembly is possibly picky and may require a constructor to have a data attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false)]
public sealed class SerialiseConstructorAttribute : Attribute
{
}
