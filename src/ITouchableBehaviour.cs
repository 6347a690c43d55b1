namespace Lanvivia
{
    /// <summary>
    /// A behaviour linked to a touchable object that is told directly when it is tapped.
    /// </summary>
    public interface ITouchableBehaviour
    {
        void OnTouched();
    }

    /// <summary>
    /// A linked behaviour that is told about the tap with the touch and the ray cast hit.
    /// </summary>
    public interface ITouchableBehaviourExtended
    {
        void OnTouched(TouchableBehaviourData touchData);
    }
}
