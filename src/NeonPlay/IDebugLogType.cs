namespace NeonPlay
{
    /// <summary>
    /// An object that names the debug log it writes to.
    /// </summary>
    public interface IDebugLogType
    {
    }
}
