using Lanvivia.Execution;

namespace Lanvivia.UnityWrapper
{
    /// <summary>
    /// The update callbacks a wrapper runs each frame for its owner while it is registered.
    /// </summary>
    public interface IObjectWrapperEvents
    {
        UpdateState OnUpdate();

        UpdateState OnLateUpdate();

        UpdateState OnFixedUpdate();
    }
}
