namespace Lanvivia.Collections.Generic.Extensions
{
    /// <summary>
    /// Holds the namespace that PeerToPeerManager imports. Nothing in it is called yet.
    /// </summary>
    public static class CollectionExtensions
    {
    }
}
