/*
 * Base for asynchronous executors, typed by their own subclass so outcome events give listeners
 * the concrete executor. BeginExecution stores the execution handler. Each of the four On methods
 * raises its event through Callbacks and only afterwards clears the handler in EndExecution.
 * Manipulator and DebugInfo let outside code reach the protected BeginExecution and debugInfo.
 */
using System;
using UnityEngine;
using Lanvivia.Error;

namespace Lanvivia.Execution
{
    public abstract class BaseExecutor<TExecutor> : UnityScriptableObject, IAsyncExecutor
        where TExecutor : BaseExecutor<TExecutor>
    {
        protected abstract string debugInfo { get; }

        public abstract bool IsExecuting { get; }

        /// <summary>
        /// Only subclasses can assign it. AsyncExecutorCollection reads it to subscribe before
        /// execution begins.
        /// </summary>
        public BaseExecutor<TExecutor>.Callbacks callbacks { get; protected set; }

        protected UnityAsyncExecution executionHandler { get; set; }

        public abstract bool Cancel();

        protected virtual void BeginExecution(UnityAsyncExecution executionHandler)
        {
            this.executionHandler = executionHandler;
        }

        protected virtual void EndExecution()
        {
            executionHandler = null;
        }

        public void OnComplete()
        {
            // Listeners run while the handler is still set; it is cleared only after they return.
            callbacks.HandleComplete(this as TExecutor);

            EndExecution();
        }

        public void OnFailed(IError error)
        {
            callbacks.HandleFailed(this as TExecutor, error);

            EndExecution();
        }

        public void OnException(Exception exception)
        {
            callbacks.HandleException(this as TExecutor, exception);

            EndExecution();
        }

        public void OnCancel()
        {
            callbacks.HandleCancel(this as TExecutor);

            EndExecution();
        }

        /// <summary>
        /// Hides ScriptableObject.CreateInstance when called through this type and always throws.
        /// Instances come from subclass factories such as UpdateExecutor.Create.
        /// </summary>
        public new static TScriptable CreateInstance<TScriptable>() where TScriptable : ScriptableObject
        {
            throw new InvalidOperationException("Cannot instantiate using this method.");
        }

        public class Callbacks : IAsyncExecutorCallbacks<TExecutor>
        {
            public event Action<TExecutor> onCancel;
            public event Action<TExecutor> onComplete;
            public event Action<TExecutor, IError> onFailed;
            public event Action<TExecutor, Exception> onException;

            /// <summary>
            /// Each Handle method checks for subscribers first, so raising an outcome with no
            /// listeners does nothing. They are internal, so only code in this assembly can raise
            /// them.
            /// </summary>
            internal void HandleComplete(TExecutor executor)
            {
                if (onComplete != null)
                {
                    onComplete(executor);
                }
            }

            internal void HandleCancel(TExecutor executor)
            {
                if (onCancel != null)
                {
                    onCancel(executor);
                }
            }

            internal void HandleFailed(TExecutor executor, IError error)
            {
                if (onFailed != null)
                {
                    onFailed(executor, error);
                }
            }

            internal void HandleException(TExecutor executor, Exception exception)
            {
                if (onException != null)
                {
                    onException(executor, exception);
                }
            }
        }

        /// <summary>
        /// Gives code outside the class hierarchy access to the protected BeginExecution. As a
        /// nested class it may call that method on any BaseExecutor&lt;TExecutor&gt;.
        /// </summary>
        public class Manipulator
        {
            public BaseExecutor<TExecutor> executor;

            public Manipulator(BaseExecutor<TExecutor> executor)
            {
                this.executor = executor;
            }

            public void BeginExecution(UnityAsyncExecution coroutineSpawner)
            {
                executor.BeginExecution(coroutineSpawner);
            }
        }

        /// <summary>
        /// Wraps an executor to expose its protected debugInfo string.
        /// </summary>
        public class DebugInfo
        {
            public BaseExecutor<TExecutor> executor;

            public DebugInfo(BaseExecutor<TExecutor> executor)
            {
                this.executor = executor;
            }

            public string info
            {
                get
                {
                    return executor.debugInfo;
                }
            }
        }
    }
}
