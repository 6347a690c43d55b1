/*
 * Groups controllers, one per concrete type, and raises onAllControllersInitialised once every
 * registered controller has reported completion. Each controller sits in initialisingControllers
 * from registration or Reset until its onInitialisationComplete fires; when the set empties, the
 * group's check is deferred to the next Update, where it runs only if the set is still empty.
 * Registration is allowed only before the group completes, and unregistration only after.
 */
using System;
using UnityEngine;

using Lanvivia.Collections.Generic;
using Lanvivia.Execution;
using Lanvivia.Helper;
using Lanvivia.UnityWrapper;

namespace Lanvivia.Pattern
{
    public class ControllerGroup : UnityScriptableObject
    {
        public event Action onAllControllersInitialised;

        /// <summary>
        /// Keyed by each controller's runtime type; UnregisterController removes by the same key.
        /// </summary>
        private Dictionary<Type, IController> controllersByType = new Dictionary<Type, IController>();

        public bool allControllersInitialised { get; private set; }
        private HashSet<IController> initialisingControllers = new HashSet<IController>();

        public ControllerGroup()
        {
        }

        private void OnAllControllersInitialised()
        {
            // A controller registered after the last one reported keeps the group waiting.
            if(initialisingControllers.Count != 0)
            {
                return;
            }

            allControllersInitialised = true;
            
            if(onAllControllersInitialised != null)
            {
                onAllControllersInitialised();
            }
        }

        private void CheckInitialisation()
        {
            if(initialisingControllers.Count == 0)
            {
                // Runs only when a report leaves the set empty; the group is then marked complete
                // on a later Update.
                GetAsynchronousExecutors().DeferExecution(OnAllControllersInitialised, UpdateType.Update);
            }
        }

        private void OnControllerInitialised(IController controller)
        {
            initialisingControllers.Remove(controller);
            CheckInitialisation();
        }

        public override void Reset()
        {
            var controllers = controllersByType.Values;

            base.Reset();
            // Clears the completion flag and refills the pending set with every controller as it
            // is reset, so the group waits for all of them to report again.
            allControllersInitialised = false;
            initialisingControllers.Clear();

            foreach(var controller in controllers)
            {
                controller.Reset();
                initialisingControllers.Add(controller);
            }
        }

        public override void Dispose()
        {
            var controllers = controllersByType.Values;
            foreach(var controller in controllers)
            {
                controller.Dispose();
            }

            // After Dispose the collections are null, so any later registration or Reset throws
            // NullReferenceException.
            controllersByType = null;
            initialisingControllers = null;
            allControllersInitialised = false;

            base.Dispose();
        }

        public void RegisterController(IController controller)
        {
            // Registering puts the controller in the pending set and subscribes to its completion;
            // this is refused once the group is complete.
            if(allControllersInitialised)
            {
                throw new InvalidOperationException("Cannot add any controllers to a group once it's fully initialised.");
            }

            Type controllerType = controller.GetType();

            controllersByType.Add(controllerType, controller);
            initialisingControllers.Add(controller);

            controller.onInitialisationComplete += OnControllerInitialised;
        }

        public void UnregisterController(IController controller)
        {
            if(allControllersInitialised)
            {
                Type controllerType = controller.GetType();

                // Unsubscribes before removing, so a later completion from this controller no
                // longer reaches the group.
                controller.onInitialisationComplete -= OnControllerInitialised;
                controllersByType.Remove(controllerType);
                initialisingControllers.Remove(controller);
            }
            else
            {
                throw new InvalidOperationException("Cannot unregister controllers during initialisation.");
            }
        }

        public void ForeachController<TController>(Action<TController> onExecute) where TController : IController
        {
            var controllers = controllersByType.Values;
            foreach(var baseController in controllers)
            {
                // Every controller in the group must be a TController; any other fails the cast
                // with InvalidCastException.
                TController controller = (TController)baseController;
                onExecute(controller);
            }
        }

        public static ControllerGroup Create(Action onAllControllersInitialised = null)
        {
            ControllerGroup controllerGroup = ScriptableObject.CreateInstance<ControllerGroup>();

            if(onAllControllersInitialised != null)
            {
                // The optional callback is subscribed before the group is returned, so it cannot
                // miss the completion event.
                controllerGroup.onAllControllersInitialised += onAllControllersInitialised;
            }

            return controllerGroup;
        }
    }
}
