namespace Lanvivia.Ui
{
    /// <summary>
    /// Marks the project's own UI components.
    /// </summary>
    public interface ICustomUiComponent
    {
    }
}
