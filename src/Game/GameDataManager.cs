using System;
using Lanvivia;
using Lanvivia.AssetManagement;
using Lanvivia.DataManagement;
using Lanvivia.Localisation;

namespace Game
{
    /// <summary>
    /// The game's data manager: it loads the game's localisation, meta data and application data
    /// storages, and translates keys for the interface.
    /// </summary>
    public class GameDataManager : BaseUtilitiesDataManager, ILocalisationConverter
    {
        public const string LocalisationStorageName = "GameLocalisation";
        public const string MetaDataStorageName = "GameMetaData";
        public const string ApplicationDataStorageName = "GameApplicationData";

        public override void LoadRemoteData(Action onCompleteCallback)
        {
            AssetManager.IHandle group = assetManager.CreateAssetLoadGroup(new DefaultAsynchronousOperation(), null, onCompleteCallback);

            LoadLocalisationStorage(group, LocalisationStorageName);
            LoadMetaDataStorage(group, MetaDataStorageName);
            LoadApplicationDataStorage(group, ApplicationDataStorageName);
        }

        public string ConvertLocalisationText(string key)
        {
            return Translate(key);
        }
    }
}
