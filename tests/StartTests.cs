/*
 * Tests the start sequence: the starter scene's initialiser builds a root object with a manager
 * root beneath it, is set as the initialiser of each manager there, and is activated once. A
 * second additive starter scene takes over only the managers its initialiser acquires and
 * deactivates the first one. Managers it did not acquire are destroyed, and the new starter
 * neither finds them nor lists them as implementers. ObservedGameInitialiser counts activations
 * and NotificationOnlyInitialiser acquires just the notification manager, which makes the partial
 * takeover visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using Lanvivia.NotificationManagement;
using Lanvivia.Ui;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Counts calls to activation and deactivation so tests can check how often each ran.
    /// </summary>
    public class ObservedGameInitialiser : GameInitialiser
    {
        public int activations;
        public int deactivations;

        protected override void OnActivate()
        {
            base.OnActivate();
            activations++;
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            deactivations++;
        }
    }

    /// <summary>
    /// A second starter that takes over only the notification manager.
    /// </summary>
    public class NotificationOnlyInitialiser : Initialiser
    {
        /// <summary>
        /// Acquiring here is what claims the manager; the tests expect managers of the previous
        /// starter that are not acquired to be destroyed on takeover.
        /// </summary>
        protected override void OnInitialise()
        {
            AcquireManager<NotificationManager>();
        }
    }

    public class StartTests : HostTest
    {
        [Fact]
        public void StartCreatesTheRootTheManagersAndActivatesTheStarter()
        {
            var initialiser = StartScene<ObservedGameInitialiser>();

            Assert.Equal(1, initialiser.activations);
            Transform root = LanviviaRoot.Instance.transform;
            Transform managerRoot = root.GetComponentInChildren<ManagerRoot>().transform;
            Assert.Equal("Lanvivia", root.name);
            // Every manager under the manager root reports this initialiser as its owner.
            Assert.All(managerRoot.GetComponentsInChildren<BaseManager>(), manager => Assert.Same(initialiser, manager.Initialiser));
            Assert.Same(initialiser.ExecutionManager, managerRoot.GetComponentInChildren<ExecutionManager>());
            Assert.Same(initialiser, initialiser.NotificationManager.Initialiser);
        }

        [Fact]
        public void SecondStarterTakesOverPartOfTheManagers()
        {
            var first = StartScene<ObservedGameInitialiser>();
            NotificationManager notificationManager = first.NotificationManager;
            ExecutionManager executionManager = first.ExecutionManager;
            // Returns a function because the initialiser exists only once the scene has loaded, so
            // second() is called after stepping.
            var second = AddStarterScene<NotificationOnlyInitialiser>("Second");

            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Second", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            // Two steps let the additive load finish and the handover run.
            Host.Step(2);

            Assert.Equal(1, first.deactivations);
            Assert.Same(notificationManager, second().GetManager<NotificationManager>());
            Assert.Same(second(), notificationManager.Initialiser);
            // The second starter did not acquire the execution manager, so it has been destroyed
            // and Unity's == compares it as null.
            Assert.True(executionManager == null);
            ExecutionManager missing;
            // Absence is reported by TryGetManager as false, while GetManager throws
            // KeyNotFoundException for the same manager.
            Assert.False(second().TryGetManager(out missing));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => second().GetManager<ExecutionManager>());
        }

        [Fact]
        public void ImplementerListsFollowTheAcquiredManagers()
        {
            var first = StartScene<ObservedGameInitialiser>();

            // Exactly one acquired manager implements the input handler interface, the debug
            // manager, and it returns false when asked about 0.
            IInputHandlerManager handler = Assert.Single(first.GetManagerImplementerList<IInputHandlerManager>());
            Assert.Same(first.DebugManager, handler);
            Assert.False(handler.IsHandlingInput(0));

            var second = AddStarterScene<NotificationOnlyInitialiser>("Second");
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Second", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Host.Step(2);

            // The list follows the current starter's managers, and after the handover none of them
            // handle input.
            Assert.Empty(second().GetManagerImplementerList<IInputHandlerManager>());
        }

        [Fact]
        public void SecondStartInOneProcessRunsAsTheFirst()
        {
            var first = StartScene<GameInitialiser>();
            var panels = new List<NotificationUiPanel>();
            first.NotificationManager.Listen<NotificationUiPanel>(new Listener(), panels.Add);
            // Waits for the loading screen to be ready before switching scenes.
            StepUntil(() => first.LoadingScreenManager.Ready);

            // A single-mode load replaces the starter scene; the panel notifications recorded show
            // a panel opening and then closing.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Plain");
            Host.Step(2);
            Assert.Equal(new[] { NotificationUiPanel.State.Opened, NotificationUiPanel.State.Closed }, panels.Select(panel => panel.PanelState));

            // Loading Main again with a fresh starter has to bring its loading screen to ready,
            // just as the first start did.
            Func<GameInitialiser> second = AddStarterScene<GameInitialiser>("Main");
            UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
            StepUntil(() => second() != null && second().LoadingScreenManager.Ready);
        }

        [Fact]
        public void ManagersAreAcquiredOnlyDuringInitialise()
        {
            var initialiser = StartScene<ObservedGameInitialiser>();

            // Once the start is over, acquiring a manager throws InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => initialiser.AcquireManager<ExecutionManager>());
        }
    }
}
