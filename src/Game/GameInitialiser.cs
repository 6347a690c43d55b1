using Lanvivia.Hierarchy;

namespace Game
{
    /// <summary>
    /// The first scene's starter: it loads the game's asset scene and acquires the managers the
    /// game uses.
    /// </summary>
    public class GameInitialiser : SceneInitialiser
    {
        public const string AssetSceneName = "GameAssets";

        public GameInitialiser()
        {
            assetSceneName = AssetSceneName;
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();
        }
    }
}
