// A stand-in for the engine's coroutine and yield types, not the engine: what a coroutine can wait
// on. The host resumes coroutines each frame.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Host.CoroutineState state;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedActions;

        public bool isDone { get; private set; }

        public event Action<AsyncOperation> completed
        {
            add { completedActions += value; }
            remove { completedActions -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            if (completedActions != null)
            {
                completedActions(this);
            }
        }
    }
}
