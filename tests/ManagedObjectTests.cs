/*
 * Checks how the execution manager keeps track of managed objects and behaviours. It covers
 * creation, registration, release, persistence across a scene load, and shutdown. CountedObject
 * counts its own initialise and shutdown calls so each step can be checked.
 */
using System.Linq;
using Game;
using Lanvivia;
using Lanvivia.Execution;
using Lanvivia.Hierarchy;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Counts its initialise and shutdown calls, calling the base methods first so the manager
    /// bookkeeping still happens.
    /// </summary>
    public class CountedObject : ManagedObject<ExecutionManager>
    {
        public int initialisations;
        public int shutdowns;

        public override void OnInitialise(ExecutionManager ownerManager)
        {
            base.OnInitialise(ownerManager);
            initialisations++;
        }

        public override void OnShutdown()
        {
            base.OnShutdown();
            shutdowns++;
        }
    }

    public class CountedBehaviour : ManagedBehaviour<ExecutionManager>
    {
    }

    public class ManagedObjectTests : HostTest
    {
        [Fact]
        public void ManagedObjectsAreInitialisedPersistedAndReleased()
        {
            var initialiser = StartScene<GameInitialiser>();
            ExecutionManager manager = initialiser.ExecutionManager;

            var created = manager.CreateManagedObject<ExecutionManager, CountedObject>();
            var persisted = new CountedObject();
            manager.RegisterManagedObject<ExecutionManager, CountedObject>(persisted);
            manager.PersistManagedObject(persisted);
            var behaviour = HierarchyHelper.CreateGameObjectWithComponent<CountedBehaviour>("Managed");
            manager.RegisterManagedBehaviour(behaviour);

            // The created object, the registered persisted object and the behaviour make three.
            Assert.Equal(3, manager.ManagedCount);
            Assert.Same(manager, created.Manager);
            Assert.Same(initialiser, behaviour.Initialiser);
            // Managed objects of a type come back in the order they were added.
            Assert.Equal(new[] { created, persisted }, manager.GetManagedObjects<CountedObject>().ToArray());
            // An object that is already initialised cannot be initialised again.
            Assert.Throws<System.InvalidOperationException>(() => created.OnInitialise(manager));

            // Release shuts the object down once, clears its manager and takes it off the count.
            manager.ReleaseManagedObject(created);
            Assert.Equal(1, created.shutdowns);
            Assert.Null(created.Manager);
            Assert.Equal(2, manager.ManagedCount);

            StartScene<ObservedGameInitialiser>("Next");
            Host.Step();

            // After the next scene loads, only the persisted object remains. It is not shut down,
            // and the behaviour was destroyed with the old scene, which Unity's == null check
            // reports.
            Assert.Equal(1, manager.ManagedCount);
            Assert.Equal(0, persisted.shutdowns);
            Assert.True(behaviour == null);
        }

        [Fact]
        public void ShutdownReleasesPersistedObjects()
        {
            ExecutionManager manager = StartScene<GameInitialiser>().ExecutionManager;
            var persisted = manager.CreateManagedObject<ExecutionManager, CountedObject>();
            manager.PersistManagedObject(persisted);

            // Loading a scene started by NotificationOnlyInitialiser shuts the persisted object
            // down, unlike the scene change in the previous test.
            StartScene<NotificationOnlyInitialiser>("Next");

            Assert.Equal(1, persisted.shutdowns);
        }

        [Fact]
        public void ManagedObjectsDisposeWithoutAManager()
        {
            ExecutionManager manager = StartScene<GameInitialiser>().ExecutionManager;
            var released = ScriptableObject.CreateInstance<ManagedScriptableObject<ExecutionManager>>();
            manager.RegisterManagedObject<ExecutionManager, ManagedScriptableObject<ExecutionManager>>(released);
            manager.ReleaseManagedObject(released);
            var releasedObject = manager.CreateManagedObject<ExecutionManager, ManagedObject<ExecutionManager>>();
            manager.ReleaseManagedObject(releasedObject);

            // Dispose is called on released objects and on objects never registered, for both the
            // scriptable and the plain kind, and none of these calls may throw.
            released.Dispose();
            ScriptableObject.CreateInstance<ManagedScriptableObject<ExecutionManager>>().Dispose();
            releasedObject.Dispose();
            new ManagedObject<ExecutionManager>().Dispose();
        }
    }
}
