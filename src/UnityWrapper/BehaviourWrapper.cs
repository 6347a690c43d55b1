namespace Lanvivia.UnityWrapper
{
    /// <summary>
    /// The object wrapper under the name the behaviours use.
    /// </summary>
    public class BehaviourWrapper<TOwner> : ObjectWrapper<TOwner> where TOwner : IBehaviourEvents
    {
        public BehaviourWrapper(TOwner owner) : base(owner)
        {
        }
    }
}
