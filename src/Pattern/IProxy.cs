namespace Lanvivia.Pattern
{
    /// <summary>
    /// Marks a type handed to objects and behaviours as their proxy when they are set up.
    /// </summary>
    public interface IProxy
    {
    }
}
