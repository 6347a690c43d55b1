using System;

namespace Lanvivia.Pattern
{
    /// <summary>
    /// A controller that announces once it has initialised, and can be reset or disposed.
    /// </summary>
    public interface IController : IDisposable
    {
        event Action<IController> onInitialisationComplete;

        void Reset();
    }
}
