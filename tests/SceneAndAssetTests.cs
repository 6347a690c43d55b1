/*
 * Tests how starting a scene brings up an additive asset scene, calls the manager hooks and
 * notifications in a fixed order, and how the asset manager loads, clones, caches, groups and
 * cancels asset requests. RecordingManager and RecordingInitialiser append one string to a shared
 * calls list at each hook, so each test compares that list against an expected sequence.
 * NoAssetSceneInitialiser clears assetSceneName in its constructor, and the tests expect the start
 * to skip the asset scene in that case. Each test starts a scene through the HostTest base and
 * then advances frames with Host.Step or StepUntil before asserting, because several results
 * arrive only after a step.
 */
using System;
using System.Collections.Generic;
using Game;
using Lanvivia;
using Lanvivia.AssetManagement;
using Lanvivia.Hierarchy;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Records each asset-loading hook and each of the two asset notifications as a string, so
    /// tests can check both which callbacks fire and their relative order.
    /// </summary>
    public class RecordingManager : Manager
    {
        /// <summary>
        /// Entries are only ever appended, never cleared, so the list keeps the order of every call
        /// made during one test.
        /// </summary>
        public readonly List<string> calls = new List<string>();

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // Listens with this manager as the listener; the first test expects each notification
            // entry right after the entry of the matching override.
            Listen<NotificationLoadSceneAssets>(this, notification => calls.Add("notify load"));
            Listen<NotificationAssetSceneLoaded>(this, notification => calls.Add("notify loaded " + notification.loadedScene.Name));
        }

        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
            calls.Add("load assets");
        }

        public override void OnAssetSceneLoaded(SceneManager.IScene scene, AssetManager.IHandle parentHandle)
        {
            // Records which scene is active at the moment of the hook; the first test expects
            // GameAssets, so the asset scene is already active when managers hear of it.
            calls.Add("scene loaded " + scene.Name + ", active " + SceneManager.GetActiveScene().name);
        }

        public override void OnAssetLoadingComplete(SceneManager.IScene scene)
        {
            // A null scene marks the path where no asset scene was configured, which the second
            // test expects as the text "without a scene".
            calls.Add("loading complete " + (scene == null ? "without a scene" : scene.Name));
        }
    }

    /// <summary>
    /// Acquires a RecordingManager while initialising and adds a marker to its list once scene
    /// initialisation completes.
    /// </summary>
    public class RecordingInitialiser : GameInitialiser
    {
        public RecordingManager Recorder { get; private set; }

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // Acquisition has to happen here, because another test expects AcquireManager to throw
            // InvalidOperationException once the start is over.
            Recorder = AcquireManager<RecordingManager>();
        }

        protected override void OnSceneInitialisationComplete()
        {
            // Relies on Recorder having been set in OnInitialise; the tests expect this entry
            // after the asset-loading entries.
            Recorder.calls.Add("initialisation complete");
        }
    }

    public class NoAssetSceneInitialiser : RecordingInitialiser
    {
        public NoAssetSceneInitialiser()
        {
            // Clearing the inherited asset scene name before initialisation makes the start skip
            // the asset scene, so AssetScene stays null.
            assetSceneName = null;
        }
    }

    public class SceneAndAssetTests : HostTest
    {
        [Fact]
        public void StartLoadsTheAssetSceneAndTellsTheManagers()
        {
            // Registers a scene under the name GameInitialiser uses for its asset scene, with one
            // root object named Asset, so the start has something to load.
            Host.AddScene(GameInitialiser.AssetSceneName, () => new GameObject("Asset"));
            var initialiser = StartScene<RecordingInitialiser>();
            Host.Step(3);

            // Two scenes: the starter scene plus the additively loaded asset scene.
            Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
            Assert.Equal(new[] { "Asset" }, Array.ConvertAll(initialiser.AssetScene.RootGameObjectList, root => root.name));
            // Only the first four entries are fixed in order; the two completion entries are
            // checked with Contains, so their positions are left open.
            Assert.Equal(new[] { "load assets", "notify load", "scene loaded GameAssets, active GameAssets", "notify loaded GameAssets" },
                initialiser.Recorder.calls.GetRange(0, 4));
            Assert.Contains("loading complete GameAssets", initialiser.Recorder.calls);
            Assert.Contains("initialisation complete", initialiser.Recorder.calls);
        }

        [Fact]
        public void StartCompletesWithoutAnAssetScene()
        {
            var initialiser = StartScene<NoAssetSceneInitialiser>();
            Host.Step(3);

            Assert.Null(initialiser.AssetScene);
            // Without an asset scene the scene-loaded hook and its notification never fire, and
            // the list holds exactly these four entries, the completion hook ahead of the
            // initialiser's own completion.
            Assert.Equal(new[] { "load assets", "notify load", "loading complete without a scene", "initialisation complete" }, initialiser.Recorder.calls);
        }

        [Fact]
        public void ReplacedStarterResendsItsAssetScene()
        {
            var initialiser = StartScene<RecordingInitialiser>();
            Host.Step(3);
            // This starter acquires only the notification manager, which it takes over once Second
            // has loaded.
            AddStarterScene<NotificationOnlyInitialiser>("Second");

            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Second", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Host.Step(2);

            // Expected twice: once at the first start and once more when the new starter takes
            // over and resends the asset scene.
            Assert.Equal(2, initialiser.Recorder.calls.FindAll(call => call == "notify loaded GameAssets").Count);
        }

        [Fact]
        public void AssetsLoadCloneAndCache()
        {
            AssetManager assets = StartScene<NoAssetSceneInitialiser>().AssetManager;
            DebugLoggingConfiguration loaded = null;
            CountingBehaviour cloned = null;

            // Both requests are only queued here; the next assertion expects nothing to be
            // delivered until Host.Step runs.
            assets.LoadAsset("TestLogging", new DefaultAsynchronousOperation<DebugLoggingConfiguration>(asset => loaded = asset));
            assets.CloneAsset("TestPrefab", new DefaultAsynchronousOperation<CountingBehaviour>(clone => cloned = clone), null, null, false);
            Assert.Null(loaded);
            Host.Step();

            Assert.Equal(new[] { "Audio", "Data" }, loaded.logEnabledCategoryList);
            // Loading caches the asset: GetAsset returns the very instance that was handed to the
            // completion callback.
            Assert.Same(loaded, assets.GetAsset<DebugLoggingConfiguration>("TestLogging"));
            Assert.Equal(4, cloned.finishAfter);
            Assert.Equal("TestPrefab(Clone)", cloned.name);
            Assert.Equal(3, cloned.GetComponentInChildren<SetupRecorder>().value);
            // A clone is a new instance, distinct from the cached source asset of the same name.
            Assert.NotSame(cloned, assets.GetAsset<CountingBehaviour>("TestPrefab"));
        }

        [Fact]
        public void MissingAssetReachesTheFailurePath()
        {
            AssetManager assets = StartScene<NoAssetSceneInitialiser>().AssetManager;
            IError error = null;
            // The completion handler throws, so reaching it instead of failedAction would surface
            // as an error.
            var operation = new DefaultAsynchronousOperation<GameObject>(asset => throw new InvalidOperationException("completed"));
            operation.failedAction += failure => error = failure;

            assets.LoadAsset("NoSuchAsset", operation);
            Host.Step();

            Assert.NotNull(error);
            // A failed load leaves nothing cached under that name.
            Assert.Null(assets.GetAsset<GameObject>("NoSuchAsset"));
        }

        [Fact]
        public void ExceptionInALoadsCompletionIsLoggedAndTheFrameGoesOn()
        {
            AssetManager assets = StartScene<NoAssetSceneInitialiser>().AssetManager;
            DebugLoggingConfiguration loaded = null;

            // The first completion throws; the second load in the same step is still expected to
            // complete, and the exception to be logged exactly once.
            assets.LoadAsset("TestPrefab", new DefaultAsynchronousOperation<GameObject>(asset => throw new InvalidOperationException("completed")));
            assets.LoadAsset("TestLogging", new DefaultAsynchronousOperation<DebugLoggingConfiguration>(asset => loaded = asset));
            Host.Step();

            Assert.NotNull(loaded);
            // Assert.Single requires exactly one logged error, and its text must contain the
            // thrown message.
            Assert.Contains("completed", Assert.Single(Host.LoggedErrors));
            // Clears the one error expected, which the end of every test takes for a fault.
            Host.Reset();
        }

        [Fact]
        public void GroupCompletesAfterAllItsLoadsAndCancelStopsALoad()
        {
            AssetManager assets = StartScene<NoAssetSceneInitialiser>().AssetManager;
            var events = new List<string>();
            var groupOperation = new DefaultAsynchronousOperation();
            groupOperation.completionAction += () => events.Add("group");
            // The group's operation completes only after its member loads are done, and the action
            // passed last runs after that, as the expected event order shows.
            AssetManager.IHandle group = assets.CreateAssetLoadGroup(groupOperation, null, () => events.Add("group action"));
            assets.LoadAsset("TestLogging", new DefaultAsynchronousOperation<DebugLoggingConfiguration>(asset => events.Add("logging")), group);
            var cancelled = new DefaultAsynchronousOperation<GameObject>(asset => events.Add("prefab"));
            cancelled.cancelAction += () => events.Add("prefab cancelled");
            AssetManager.IHandle prefabLoad = assets.LoadAsset("TestPrefab", cancelled, group);

            // Only the first Cancel on a handle returns true; a repeated cancel of the same load
            // returns false.
            Assert.True(prefabLoad.Cancel());
            Assert.False(prefabLoad.Cancel());
            Host.Step(2);

            // The cancelled load never reaches its completion, and the group still completes once
            // its remaining load finishes, with the group action running last.
            Assert.Equal(new[] { "prefab cancelled", "logging", "group", "group action" }, events);
        }

        [Fact]
        public void CancelledGroupCancelsItsLoads()
        {
            AssetManager assets = StartScene<NoAssetSceneInitialiser>().AssetManager;
            var events = new List<string>();
            var groupOperation = new DefaultAsynchronousOperation();
            groupOperation.cancelAction += () => events.Add("group cancelled");
            AssetManager.IHandle group = assets.CreateAssetLoadGroup(groupOperation, null, () => events.Add("group action"));
            var load = new DefaultAsynchronousOperation<DebugLoggingConfiguration>(asset => events.Add("logging"));
            load.cancelAction += () => events.Add("logging cancelled");
            assets.LoadAsset("TestLogging", load, group);

            // Cancelling the group cancels its member load first and then the group's own
            // operation; neither the load's completion nor the group action runs.
            group.Cancel();
            Host.Step(2);

            Assert.Equal(new[] { "logging cancelled", "group cancelled" }, events);
        }

        [Fact]
        public void StartersSceneTakesObjectsAndRefusesSceneChanges()
        {
            var initialiser = StartScene<RecordingInitialiser>();
            Host.Step(3);
            // After the start, the asset scene is the active scene, not the starter's own scene.
            Assert.Equal(GameInitialiser.AssetSceneName, SceneManager.GetActiveScene().name);

            // Objects created through the starter's scene, or moved into it, land in the scene
            // named Main even though another scene is active.
            GameObject created = initialiser.Scene.CreateGameObject("Created");
            GameObject moved = new GameObject("Moved");
            initialiser.Scene.TransferRootGameObjects(moved);

            Assert.Equal("Main", created.scene.name);
            Assert.Equal("Main", moved.scene.name);
            // The starter's scene refuses to unload, and Persist and SetActive are not implemented
            // for it.
            Assert.Throws<InvalidOperationException>(() => initialiser.Scene.Unload());
            Assert.Throws<NotImplementedException>(() => initialiser.Scene.Persist());
            Assert.Throws<NotImplementedException>(() => initialiser.Scene.SetActive(false));
        }

        [Fact]
        public void SceneWithoutStarterShutsTheManagersDownAfterAFrame()
        {
            var initialiser = StartScene<RecordingInitialiser>();
            RecordingManager recorder = initialiser.Recorder;
            // Taken before the scene change so its destruction can be checked later; Unity's
            // overloaded == reports destroyed objects as null.
            ManagerRoot managerRoot = HierarchyHelper.GetChildOfLanviviaRoot<ManagerRoot>();

            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Plain", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Host.Step();
            // After one step the managers still exist; shutdown is expected only after the
            // following step.
            Assert.True(managerRoot != null);
            Host.Step();

            Assert.True(recorder == null);
            Assert.True(managerRoot == null);
        }
    
        [Fact]
        public void LoadsOfTheSameSceneAtOnceEachStayManaged()
        {
            var initialiser = StartScene<RecordingInitialiser>();
            RecordingManager recorder = initialiser.Recorder;
            int loaded = 0;

            // Two additive loads of the same scene are started at once, and each completion
            // increments the counter.
            initialiser.SceneManager.LoadScene("Plain", UnityEngine.SceneManagement.LoadSceneMode.Additive, new DefaultAsynchronousOperation<SceneManager.IScene>(scene => loaded++));
            initialiser.SceneManager.LoadScene("Plain", UnityEngine.SceneManagement.LoadSceneMode.Additive, new DefaultAsynchronousOperation<SceneManager.IScene>(scene => loaded++));
            StepUntil(() => loaded == 2);
            // Two more steps give a starterless scene time to shut the managers down; the recorder
            // surviving shows these managed loads are not treated that way.
            Host.Step(2);

            Assert.True(recorder != null);
        }
    }
}
