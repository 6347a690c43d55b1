/*
 * Checks where created and instantiated objects are placed in the hierarchy, that notification
 * behaviours on copied prefabs are set up with the scene's initialiser, and that only one root
 * object may exist. SetupRecorder records the setup call and listens for Ping, so a triggered
 * notification shows which copies are live.
 */
using System;
using Game;
using Lanvivia;
using Lanvivia.Hierarchy;
using Lanvivia.UnityWrapper;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SetupRecorder : BaseNotificationBehaviour
    {
        public int value;
        public Transform target;
        /// <summary>
        /// Marked NonSerialized, so a copy does not take the prefab's value and gets it only from
        /// its own Setup call.
        /// </summary>
        [NonSerialized] public IInitialiser setupWith;

        /// <summary>
        /// Setup keeps the base setup, records the initialiser, and starts listening for Ping so
        /// that later triggers set value.
        /// </summary>
        public override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);
            setupWith = initialiser;
            Listen<Ping>(this, ping => value = ping.value);
        }
    }

    public class HierarchyTests : HostTest
    {
        [Fact]
        public void CreatedObjectsGoUnderTheGameObjectsRootOfTheActiveScene()
        {
            StartScene<GameInitialiser>();

            GameObject plain = HierarchyHelper.CreateGameObject("Plain");
            var counter = HierarchyHelper.CreateGameObjectWithComponent<CountingBehaviour>("Counter", new Vector3(1, 2, 3), Quaternion.identity);

            // New objects are parented under the "Game Objects" object, whether or not they are
            // given a position.
            Assert.Equal("Game Objects", plain.transform.parent.name);
            GameObject posed = HierarchyHelper.CreateGameObject("Posed", new Vector3(4, 5, 6), Quaternion.identity);

            Assert.Equal("Game Objects", counter.transform.parent.name);
            Assert.Equal(new Vector3(1, 2, 3), counter.transform.position);
            Assert.Same(plain.transform.parent, posed.transform.parent);
            Assert.Equal(new Vector3(4, 5, 6), posed.transform.position);
            Assert.Equal("Main", plain.scene.name);
            // Repeated lookups of the manager root return the same object.
            Assert.Same(HierarchyHelper.GetChildOfLanviviaRoot<ManagerRoot>(), HierarchyHelper.GetChildOfLanviviaRoot<ManagerRoot>());
        }

        [Fact]
        public void InstantiatedPrefabsHaveTheirNotificationBehavioursSetUp()
        {
            var initialiser = StartScene<GameInitialiser>();
            var prefab = new GameObject("Prefab");
            var child = new GameObject("Child");
            child.transform.SetParent(prefab.transform, false);
            var recorder = child.AddComponent<SetupRecorder>();
            recorder.value = 7;
            recorder.target = child.transform;

            // Instantiating through the helper names the copy as Unity does and puts it under the
            // same root.
            GameObject copy = HierarchyHelper.Instantiate(initialiser, prefab);
            var copiedRecorder = copy.GetComponentInChildren<SetupRecorder>();
            initialiser.NotificationManager.Trigger(new Ping { value = 9 });

            Assert.Equal("Prefab(Clone)", copy.name);
            Assert.Equal("Game Objects", copy.transform.parent.name);
            Assert.Same(initialiser, copiedRecorder.setupWith);
            // The copy's target points at its own transform, not at the prefab child.
            Assert.Same(copiedRecorder.transform, copiedRecorder.target);
            Assert.Equal(9, copiedRecorder.value);
            // The prefab's own recorder was never set up, so the ping leaves its value at 7, while
            // the copy's takes 9.
            Assert.Equal(7, recorder.value);
        }

        [Fact]
        public void OnlyOneRootMayExist()
        {
            StartScene<GameInitialiser>();

            // Adding a second root while one exists throws.
            Assert.Throws<InvalidOperationException>(() => new GameObject("Another").AddComponent<LanviviaRoot>());
        }
    }
}
