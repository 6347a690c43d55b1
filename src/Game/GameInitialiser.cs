using Lanvivia.Hierarchy;

namespace Game
{
    /// <summary>
    /// The first scene's starter: it acquires the managers the game uses.
    /// </summary>
    public class GameInitialiser : Initialiser
    {
        protected override void OnInitialise()
        {
            base.OnInitialise();
        }
    }
}
