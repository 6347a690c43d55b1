/*
 * Reads and writes files on thread-pool threads and hands each finished request back to the
 * ExecutionManager, which later calls Execute on it to run the caller's callbacks. Each request
 * creates a managed Operation, or Operation<TData> when a value is read. The worker thread does
 * the disk work and records the outcome as Complete, Failed or Exception. Its finally block then
 * enqueues the operation unless it was cancelled or released meanwhile. Writes go to a temporary
 * sibling file that is then moved over the target, and the JSON variants wrap the same steps with
 * JsonDotNetHelper. OnRegister must run before any request, because worker threads use
 * executionManager.
 */
#region Imports

using System;
using System.IO;

using UnityEngine;

using Lanvivia.Execution;
using Lanvivia.Asynchronous.Operations;
using Lanvivia.Io.Path;
using Lanvivia.Views;
using Lanvivia.Error;
using Lanvivia.Json;

#endregion

namespace Lanvivia.Io {
    #region Classes

    /// <summary>
    /// Callers get back a private Operation object, created through CreateManagedObject and typed
    /// only as IHandle, and cancel the request through that object.
    /// </summary>
    public class FileManager : Manager {

        /// <summary>
        /// Set in OnRegister and read from worker threads in each request's finally block to hand
        /// the finished operation back.
        /// </summary>
        private ExecutionManager executionManager;

        public FileManager() : base() {}

        protected override void OnRegister() {
            base.OnRegister();
            executionManager = Initialiser.AcquireManager<ExecutionManager>();
        }

        protected override void OnDeactivate() {
            base.OnDeactivate();
        }

        protected override void OnShutdown() {
            base.OnShutdown();
        }

        #region Byte Arrays

        /// <summary>
        /// Writes data to path in the background, and asynchronousOperation later receives
        /// OnComplete, OnException or OnCancel. When persistDeactivate is false, the operation is
        /// not passed to PersistManagedObject. Unlike ReadFile, no default callback object is
        /// substituted here, so asynchronousOperation is stored exactly as given.
        /// </summary>
        public IHandle WriteFile(SystemPath path, byte[] data, IAsynchronousOperation asynchronousOperation, bool persistDeactivate = true) {
            var operation = this.CreateManagedObject<FileManager, Operation>();
            if (persistDeactivate) {
                PersistManagedObject(operation);
            }
            operation.asynchronousOperation = asynchronousOperation;
            System.Threading.ThreadPool.QueueUserWorkItem((stateInfo) => {
                try {
                    // The temporary path is the target plus '.' and a random number in the same
                    // directory, so the finished file can be moved onto the target in one step.
                    var temporaryPath = path.CreateTemporary();
                    // The parent folder is created first so that writing the temporary file also
                    // works for a path whose folder does not exist yet.
                    Directory.CreateDirectory(path.GetDirectory());
                    File.WriteAllBytes(temporaryPath, data);
                    // Cancel locks the same object, so this state check and HandleCompletion
                    // cannot interleave with a cancel. A write cancelled before this point deletes
                    // its temporary file and leaves the target untouched.
                    lock (operation) {
                        if (operation.State == OperationState.Cancelled || operation.State == OperationState.Released) {
                            File.Delete(temporaryPath);
                            return;
                        }
                        operation.HandleCompletion();
                    }
                // File.Replace swaps the temporary file in when the target exists, and passing
                // null skips making a backup copy. File.Move handles the first write, because
                // Replace needs an existing destination.
                if (File.Exists(path)) {
                    File.Replace(temporaryPath, path, null);
                } else {
                    File.Move(temporaryPath, path);
                }
                } catch (Exception exception) {
                    operation.HandleException(exception);
                } finally {
                    if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                        executionManager.EnqueueExecution(operation);
                    }
                }
            });
            return operation;
        }

        /// <summary>
        /// Reads the whole file into memory, and the bytes reach OnComplete(data). A null
        /// asynchronousOperation is replaced by a DefaultAsynchronousOperation, so Execute and
        /// Cancel have an object to call.
        /// </summary>
        public IHandle ReadFile(SystemPath path, IAsynchronousOperation<byte[]> asynchronousOperation = null, bool persistDeactivate = true) {
            var operation = this.CreateManagedObject<FileManager, Operation<byte[]>>();
            if (persistDeactivate) {
                PersistManagedObject(operation);
            }
            operation.asynchronousOperation = asynchronousOperation ?? new DefaultAsynchronousOperation<byte[]>();
            System.Threading.ThreadPool.QueueUserWorkItem((stateInfo) => {
                try {
                    var data = File.ReadAllBytes(path);
                    // The result is stored only if no cancel or shutdown got in first. Holding the
                    // lock keeps that check and the store together.
                    lock (operation) {
                        if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                            operation.HandleCompletion(data);
                        }
                    }
                } catch (System.IO.IsolatedStorage.IsolatedStorageException exception) {
                    operation.HandleError(new ExceptionError(exception));
                } catch (Exception exception) {
                    operation.HandleException(exception);
                } finally {
                    if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                        executionManager.EnqueueExecution(operation);
                    }
                }
            });
            return operation;
        }

        /// <summary>
        /// Called from Operation.Cancel while the operation is locked, and passes the operation to
        /// ExecutionManager.RemoveExecution. Execute also returns at once for a Cancelled
        /// operation.
        /// </summary>
        private void CancelExecution(Operation operation) {
            executionManager.RemoveExecution(operation);
        }

        private void CancelExecution<TData>(Operation<TData> operation) {
            executionManager.RemoveExecution(operation);
        }

        #endregion

        #region JSON

        /// <summary>
        /// Serialises jsonObject on the worker thread, then writes the text the same way WriteFile
        /// writes bytes. The operation is always persisted here, and a missing
        /// asynchronousOperation is replaced by a new DefaultAsynchronousOperation.
        /// </summary>
        public IHandle WriteJsonFile<TData>(SystemPath path, TData jsonObject, DefaultAsynchronousOperation asynchronousOperation = default(DefaultAsynchronousOperation)) {
            var operation = this.CreateManagedObject<FileManager, Operation>();
            PersistManagedObject(operation);
            operation.asynchronousOperation = asynchronousOperation ?? new DefaultAsynchronousOperation();
            System.Threading.ThreadPool.QueueUserWorkItem((stateInfo) => {
                try {
                    var data = JsonDotNetHelper.SerialiseObject(jsonObject, false, JsonTypeHandling.Auto, false);
                    // Checked before touching the disk, so a request cancelled during
                    // serialisation creates no temporary file. The finally block still runs and
                    // sees the Cancelled state, so nothing is enqueued.
                    if (operation.State == OperationState.Cancelled || operation.State == OperationState.Released) {
                        return;
                    }
                    var temporaryPath = path.CreateTemporary();
                    Directory.CreateDirectory(path.GetDirectory());
                    File.WriteAllText(temporaryPath, data);
                    lock (operation) {
                        // This second check, made under the lock, catches a cancel that arrived
                        // while the temporary file was being written.
                        if (operation.State == OperationState.Cancelled || operation.State == OperationState.Released) {
                            File.Delete(temporaryPath);
                            return;
                        }
                        operation.HandleCompletion();
                    }
                    if (File.Exists(path)) {
                        File.Replace(temporaryPath, path, null);
                    } else {
                        File.Move(temporaryPath, path);
                    }
                } catch (Exception exception) {
                    operation.HandleException(exception);
                } finally {
                    if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                        executionManager.EnqueueExecution(operation);
                    }
                }
            });
            return operation;
        }

        /// <summary>
        /// Reads the file as text and deserialises it into TData on the worker thread, and the
        /// resulting object reaches OnComplete(data).
        /// </summary>
        public IHandle ReadJsonFile<TData>(SystemPath path, DefaultAsynchronousOperation<TData> asynchronousOperation = default(DefaultAsynchronousOperation<TData>)) {
            var operation = this.CreateManagedObject<FileManager, Operation<TData>>();
            PersistManagedObject(operation);
            operation.asynchronousOperation = asynchronousOperation ?? new DefaultAsynchronousOperation<TData>();
            System.Threading.ThreadPool.QueueUserWorkItem((stateInfo) => {
                try {
                    var data = File.ReadAllText(path);
                    // This unlocked check skips deserialising for a request that is already
                    // cancelled. The locked check below still guards the store itself.
                    if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                        var jsonObject = JsonDotNetHelper.DeserialiseObject<TData>(data, false, JsonTypeHandling.Auto);
                        lock (operation) {
                            if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                                operation.HandleCompletion(jsonObject);
                            }
                        }
                    }
                } catch (System.IO.IsolatedStorage.IsolatedStorageException exception) {
                    operation.HandleError(new ExceptionError(exception));
                } catch (Exception exception) {
                    operation.HandleException(exception);
                } finally {
                    if (operation.State != OperationState.Cancelled && operation.State != OperationState.Released) {
                        executionManager.EnqueueExecution(operation);
                    }
                }
            });
            return operation;
        }

        #endregion

        /// <summary>
        /// Handle for a request with no result value. The worker thread moves the state from Active
        /// to Complete, Failed or Exception. Execute then sets Done and runs the matching callback.
        /// Cancel can interrupt any state before Done, and OnShutdown always ends in Released.
        /// </summary>
        private class Operation : ManagedObject<FileManager>, IHandle, IExecutable {
            public IAsynchronousOperation asynchronousOperation;
            private IError error;
            private Exception exception;
            /// <summary>
            /// Worker-thread results go through this setter, which ignores every change once the
            /// state is Cancelled or Released, so a late result cannot undo a cancel.
            /// </summary>
            public OperationState State {
                get { return currentState; }
                private set {
                    lock (this) {
                        if (currentState != OperationState.Cancelled && currentState != OperationState.Released) {
                            currentState = value;
                        }
                    }
                }
            }
            /// <summary>
            /// Declared volatile so that the unlocked state checks made on worker threads and in
            /// Execute see writes made on other threads.
            /// </summary>
            private volatile OperationState currentState;
            public void HandleCompletion() {
                State = OperationState.Complete;
            }
            public void HandleException(Exception exception) {
                this.exception = exception;
                State = OperationState.Exception;
            }
            public void HandleError (IError error) {
                this.error = error;
                State = OperationState.Failed;
            }
            /// <summary>
            /// Runs the recorded outcome's callback once, then releases the operation from its
            /// manager.
            /// </summary>
            public void Execute() {
                switch (currentState) {
                case OperationState.Released:
                case OperationState.Cancelled:
                    return;
                }
                // The state is copied and set to Done before any callback runs. A Cancel made from
                // inside a callback therefore finds Done, returns false and does not call
                // OnCancel.
                var operationState = currentState;
                currentState = OperationState.Done;
                switch (operationState) {
                case OperationState.Complete:
                    asynchronousOperation.OnComplete();
                    break;
                case OperationState.Failed:
                    asynchronousOperation.OnFailed(error);
                    break;
                case OperationState.Exception:
                    asynchronousOperation.OnException(exception);
                    break;
                // Reaching this case means the state was still Active or already Done, so no
                // outcome was recorded or the operation ran a second time.
                default:
                    throw new InvalidOperationException("Operation is in an unexpected state: " + operationState);
                }
                Manager.ReleaseManagedObject(this);
            }
            /// <summary>
            /// Returns true only for the call that actually cancels, which is the first one made
            /// before the state is Done, Cancelled or Released. OnCancel runs inside the lock,
            /// before the operation is withdrawn from the ExecutionManager.
            /// </summary>
            public bool Cancel() {
                bool cancelled = false;
                lock (this) {
                    if (currentState != OperationState.Done && currentState != OperationState.Cancelled && currentState != OperationState.Released) {
                        currentState = OperationState.Cancelled;
                        asynchronousOperation.OnCancel();
                        Manager.CancelExecution(this);
                        cancelled = true;
                    }
                }
                return cancelled;
            }
            /// <summary>
            /// Cancels a pending request, then marks the operation Released even if it was already
            /// Done or Cancelled, so a worker thread still running skips its result. Cancel takes
            /// the same lock again, which the lock statement allows on the same thread.
            /// </summary>
            public override void OnShutdown() {
                lock (this) {
                    Cancel();
                    currentState = OperationState.Released;
                }
                base.OnShutdown();
            }
        }

        /// <summary>
        /// Follows the same state rules as Operation, except that the worker thread stores the read
        /// value and Execute passes it to OnComplete.
        /// </summary>
        private class Operation<TData> : ManagedObject<FileManager>, IHandle, IExecutable {
            public IAsynchronousOperation<TData> asynchronousOperation;
            /// <summary>
            /// Set by HandleCompletion before the state becomes Complete, then read by Execute.
            /// </summary>
            public TData data;
            private IError error;
            private Exception exception;
            public OperationState State {
                get { return currentState; }
                private set {
                    lock (this) {
                        if (currentState != OperationState.Cancelled && currentState != OperationState.Released) {
                            currentState = value;
                        }
                    }
                }
            }
            private volatile OperationState currentState;
            public void HandleCompletion(TData data) {
                this.data = data;
                State = OperationState.Complete;
            }
            public void HandleException(Exception exception) {
                this.exception = exception;
                State = OperationState.Exception;
            }
            public void HandleError(IError error) {
                this.error = error;
                State = OperationState.Failed;
            }
            public void Execute() {
                switch (currentState) {
                case OperationState.Released:
                case OperationState.Cancelled:
                    return;
                }
                var operationState = currentState;
                currentState = OperationState.Done;
                switch (operationState) {
                case OperationState.Complete:
                    asynchronousOperation.OnComplete(data);
                    break;
                case OperationState.Failed:
                    asynchronousOperation.OnFailed(error);
                    break;
                case OperationState.Exception:
                    asynchronousOperation.OnException(exception);
                    break;
                default:
                    throw new InvalidOperationException("Operation is in an unexpected state: " + operationState);
                }
                Manager.ReleaseManagedObject(this);
            }
            public bool Cancel() {
                bool cancelled = false;
                lock (this) {
                    if (currentState != OperationState.Done && currentState != OperationState.Cancelled && currentState != OperationState.Released) {
                        currentState = OperationState.Cancelled;
                        asynchronousOperation.OnCancel();
                        Manager.CancelExecution(this);
                        cancelled = true;
                    }
                }
                return cancelled;
            }
            public override void OnShutdown() {
                lock (this) {
                    Cancel();
                    currentState = OperationState.Released;
                }
                base.OnShutdown();
            }
        }

        /// <summary>
        /// Active is the enum's default value, so every new operation starts in it. Complete,
        /// Failed and Exception come from the worker thread, Done from Execute, and the State
        /// setter never leaves Cancelled or Released.
        /// </summary>
        private enum OperationState {
            Active,
            Complete,
            Failed,
            Exception,
            Done,
            Cancelled,
            Released
        }
    }

    /// <summary>
    /// Takes a System.IO.FileNotFoundException and copies its message, file name and inner
    /// exception. Inside Lanvivia.Io it shadows System.IO.FileNotFoundException.
    /// </summary>
    public class FileNotFoundException : System.IO.FileNotFoundException {
        public FileNotFoundException(System.IO.FileNotFoundException exception) : base(exception.Message, exception.FileName, exception.InnerException) {}
    }

    #endregion
}
