using System;

namespace Lanvivia
{
    /// <summary>
    /// An operation whose outcomes run the actions set on it; each action can be combined with +=
    /// and may be left unset.
    /// </summary>
    public class DefaultAsynchronousOperation : IAsynchronousOperation
    {
        public Action completionAction;
        public Action<IError> failedAction;
        public Action<Exception> exceptionAction;
        public Action cancelAction;

        public void OnComplete()
        {
            completionAction?.Invoke();
        }

        public void OnFailed(IError error)
        {
            failedAction?.Invoke(error);
        }

        public void OnException(Exception exception)
        {
            exceptionAction?.Invoke(exception);
        }

        public void OnCancel()
        {
            cancelAction?.Invoke();
        }
    }

    public class DefaultAsynchronousOperation<TResult> : IAsynchronousOperation<TResult>
    {
        public Action<TResult> completionAction;
        public Action<IError> failedAction;
        public Action<Exception> exceptionAction;
        public Action cancelAction;

        public DefaultAsynchronousOperation(Action<TResult> completionAction = null)
        {
            this.completionAction = completionAction;
        }

        public void OnComplete(TResult result)
        {
            completionAction?.Invoke(result);
        }

        public void OnFailed(IError error)
        {
            failedAction?.Invoke(error);
        }

        public void OnException(Exception exception)
        {
            exceptionAction?.Invoke(exception);
        }

        public void OnCancel()
        {
            cancelAction?.Invoke();
        }
    }
}
