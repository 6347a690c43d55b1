/*
 * Adds no members; it narrows which owners a BehaviourWrapper accepts.
 */
namespace Lanvivia.UnityWrapper
{
    public interface IBehaviourEvents : IObjectWrapperEvents
    {
    }
}
