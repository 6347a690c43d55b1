namespace Lanvivia.Ui
{
    /// <summary>
    /// Groups value nodes whose type is an enumeration; it adds no members of its own.
    /// </summary>
    public abstract class UiDataStorageNodeEnumerationValue<TEnumeration> : UiDataStorageNodeValue<TEnumeration>
    {
    }
}
