using Lanvivia.DataManagement;

namespace Game
{
    /// <summary>
    /// A localisation key of the game with its translations.
    /// </summary>
    public class GameLocalisationNode : LocalisationDataStorageNode
    {
    }
}
