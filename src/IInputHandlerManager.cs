namespace Lanvivia
{
    /// <summary>
    /// A manager that can claim a pointer, making its touch an interface touch.
    /// </summary>
    public interface IInputHandlerManager
    {
        bool IsHandlingInput(int pointerId);
    }
}
