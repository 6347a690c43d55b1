/*
 * Tests of GameDataManager's data storages and localisation. Each test starts a GameInitialiser
 * scene and steps the host until the callback of LoadRemoteData runs, so that the storages exist
 * under the manager. The checks cover lookup of records by type and id, translation with language
 * fallback, the fallback chain itself, and the unloading and reloading of storages across a scene
 * change.
 */
using System;
using Game;
using Lanvivia;
using Lanvivia.Data.ApplicationData;
using Lanvivia.DataManagement;
using Lanvivia.Localisation;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataTests : HostTest
    {
        private readonly GameInitialiser initialiser;
        private readonly GameDataManager data;

        public DataTests()
        {
            initialiser = StartScene<GameInitialiser>();
            data = initialiser.DataManager;
            bool loaded = false;
            data.LoadRemoteData(() => loaded = true);
            // Loading finishes over host steps, not within the call, so the constructor steps
            // until the callback has run.
            StepUntil(() => loaded);
        }

        [Fact]
        public void RemoteDataLoadsUnderTheManager()
        {
            DataStorage[] storages = data.GetComponentsInChildren<DataStorage>();

            // Three storages load, each as a direct child of the manager.
            Assert.Equal(3, storages.Length);
            Assert.All(storages, storage => Assert.Same(data.transform, storage.transform.parent));
            Assert.Equal("game-meta-data-1", data.GetComponentInChildren<MetaDataStorage>().Hash);
        }

        [Fact]
        public void RecordsAreFoundByTypeAndId()
        {
            Assert.Equal("high", data.GetSingleApplicationDataStorage<DataStorageQualitySettings>().id);
            Assert.Equal("high", data.QualitySettingsData["high"].id);
            Assert.Equal("audio", data.ShowSettingsToUserData["audio"].id);

            var localisation = data.GetComponentInChildren<LocalisationDataStorage>();
            // When more than one entry matches, the single-entry lookup throws
            // InvalidOperationException instead of picking one, as it does for these seven nodes.
            Assert.Equal(7, localisation.GetDataStorage<LocalisationDataStorageNode>().Count);
            Assert.Throws<InvalidOperationException>(() => localisation.GetSingleDataStorage<LocalisationDataStorageNode>());
            Assert.Throws<InvalidOperationException>(() => localisation.GetSingleDataStorage<GameLocalisationNode>());
            // No storage holds this node type, so the lookup throws ArgumentException.
            Assert.Throws<ArgumentException>(() => data.GetSingleApplicationDataStorage<TestOnlyNode>());
        }

        [Fact]
        public void TranslateUsesTheDeviceLanguageAndFallsBack()
        {
            Assert.Equal("en-gb", Locale.Language);
            Assert.Equal("Tap to begin", data.Translate("loc_title"));
            Assert.Equal("Level", data.Translate("loc_level"));
            // A key that is not in the map comes back unchanged.
            Assert.Equal("loc_unknown", data.Translate("loc_unknown"));
            var onlyFrench = new Lanvivia.Collections.Generic.Dictionary<string, string>();
            onlyFrench.Add("fr", "Quitter");
            data.GetComponentInChildren<LocalisationDataStorage>().Map.Add("loc_quit", onlyFrench);
            // A key that has an entry for French only gives a marked missing text in the device
            // language, not the French one.
            Assert.Equal("Missing: en-gb: loc_quit", data.Translate("loc_quit"));

            var twice = Resources.Load<LocalisationDataStorage>("TwiceLocalisation");
            // The second call throws too, so a failed translation is not remembered as a result.
            Assert.Throws<ArgumentException>(() => twice.Translate("loc_twice"));
            Assert.Throws<ArgumentException>(() => twice.Translate("loc_twice"));

            data.GetComponentInChildren<LocalisationDataStorage>().SetLanguage("fr-ca");

            Assert.Equal("Magasin", data.Translate("loc_store"));
            Assert.Equal("Niveau", data.Translate("loc_level"));
            // This key has no entry for fr-ca or fr, so its text comes from further along the
            // chain that is tested below.
            Assert.Equal("Settings", data.Translate("loc_settings"));
            Assert.Equal("Niveau", new LocalisationString(data, "loc_level").Value);
            // LocaliseKey turns "Level" into a key that resolves to the text of loc_level.
            Assert.Equal("Niveau", LocalisationHelper.LocaliseKey(data, "Level"));
        }

        [Fact]
        public void FallbackChainDropsRegionsThenGoesToTheDefault()
        {
            string fallback;

            Assert.True(LocalisationDataStorage.TryGetFallbackLanguageCode("fr-ca", out fallback));
            Assert.Equal("fr", fallback);
            Assert.True(LocalisationDataStorage.TryGetFallbackLanguageCode("fr", out fallback));
            Assert.Equal("en-us", fallback);
            // The chain ends at en-us: asking for its fallback throws rather than returning false.
            Assert.Throws<InvalidOperationException>(() => LocalisationDataStorage.TryGetFallbackLanguageCode("en-us", out fallback));
            // Without a data manager, the value is the key prefixed with an asterisk.
            Assert.Equal("*loc_title", new LocalisationString("loc_title").Value);
            Assert.Equal("loc_Menu_play", LocalisationHelper.FormatLocalisationKey("Menu", "Play"));
            // The host's locale gives these two forms, which differ in one separator.
            Assert.Equal("en-gb-en-gb-india", Locale.LanguageCode);
            Assert.Equal("en-gb-en-gb_india", Locale.Identifier);
        }

        [Fact]
        public void ShutdownUnloadsAndDestroysTheStorages()
        {
            var storage = data.GetComponentInChildren<ApplicationDataStorage>();
            var firstLoad = Resources.Load<ApplicationDataStorage>(GameDataManager.ApplicationDataStorageName);
            Host.Step(2);

            // Starting another scene destroys the storages (a destroyed object compares equal to
            // null) and unloads the asset, so a fresh load gives a new object.
            StartScene<NotificationOnlyInitialiser>("Next");

            Assert.True(storage == null);
            Assert.NotSame(firstLoad, Resources.Load<ApplicationDataStorage>(GameDataManager.ApplicationDataStorageName));

            GameDataManager again = StartScene<GameInitialiser>("Again").DataManager;
            // Until the new manager has loaded its remote data, both records throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => again.QualitySettingsData);
            Assert.Throws<ArgumentException>(() => again.ShowSettingsToUserData);
            bool loaded = false;
            again.LoadRemoteData(() => loaded = true);
            StepUntil(() => loaded);
            Assert.Equal("high", again.QualitySettingsData["high"].id);
            Assert.Equal("audio", again.ShowSettingsToUserData["audio"].id);
        }
    }

    /// <summary>
    /// A node type that is never loaded, for the failing lookup above; its display name is the
    /// object's name.
    /// </summary>
    public class TestOnlyNode : ApplicationDataStorageNode
    {
        public override string GetDisplayName(int index, DataStorageNode[] nodeList)
        {
            return name;
        }
    }
}
