using System;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Names the current state ("a|b" for several at once) for selector populators to apply, and
    /// passes on their reports of a state started and complete. referenceList holds the nodes the
    /// states refer to.
    /// </summary>
    public class UiDataStorageNodeSelector : UiDataStorageNode
    {
        /// <summary>
        /// Marks a field that names a state of the selector.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class StateAttribute : Attribute
        {
        }

        public UiDataStorageNode[] referenceList = new UiDataStorageNode[0];

        [SerializeField]
        private string currentState = string.Empty;

        public event Action stateSetAction;
        public event Action<string> stateStartedAction;
        public event Action<string> stateCompleteAction;

        public string CurrentStateString
        {
            get { return currentState; }
        }

        /// <summary>
        /// stateSetAction runs on every call, even when the state is unchanged.
        /// </summary>
        public void SetState(string state)
        {
            currentState = state;

            if (stateSetAction != null)
                stateSetAction();
        }

        public void OnStateStarted(string state)
        {
            if (stateStartedAction != null)
                stateStartedAction(state);
        }

        public void OnStateComplete(string state)
        {
            if (stateCompleteAction != null)
                stateCompleteAction(state);
        }
    }
}
