namespace Lanvivia.Json
{
    /// <summary>
    /// When type names are written into JSON so that derived types read back as themselves.
    /// </summary>
    public enum JsonTypeHandling
    {
        None,
        Objects,
        Arrays,
        All,
        Auto
    }
}
