namespace Lanvivia.Hierarchy
{
    /// <summary>
    /// A scene's starter, through which objects reach the managers it acquired.
    /// </summary>
    public interface IInitialiser
    {
        TManager GetManager<TManager>() where TManager : BaseManager, new();
    }
}
