/*
 * Two operation classes, one without and one with a result, pass each outcome to the public action
 * field that matches it, and skip that outcome when the field is null.
 */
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
            if (completionAction != null)
                completionAction();
        }

        public void OnFailed(IError error)
        {
            // The error is handed on as given; nothing here calls its Log, so a receiver that
            // wants it logged must do so.
            if (failedAction != null)
                failedAction(error);
        }

        public void OnException(Exception exception)
        {
            if (exceptionAction != null)
                exceptionAction(exception);
        }

        public void OnCancel()
        {
            if (cancelAction != null)
                cancelAction();
        }
    }

    /// <summary>
    /// Like the class above, except that completion hands its result to completionAction; for
    /// example, OnComplete(5) calls completionAction(5) when one is set.
    /// </summary>
    public class DefaultAsynchronousOperation<TResult> : IAsynchronousOperation<TResult>
    {
        public Action<TResult> completionAction;
        public Action<IError> failedAction;
        public Action<Exception> exceptionAction;
        public Action cancelAction;

        /// <summary>
        /// Only the completion action can be given here; the other three stay null until assigned,
        /// so those outcomes are ignored until then.
        /// </summary>
        public DefaultAsynchronousOperation(Action<TResult> completionAction = null)
        {
            this.completionAction = completionAction;
        }

        public void OnComplete(TResult result)
        {
            if (completionAction != null)
                completionAction(result);
        }

        public void OnFailed(IError error)
        {
            if (failedAction != null)
                failedAction(error);
        }

        public void OnException(Exception exception)
        {
            if (exceptionAction != null)
                exceptionAction(exception);
        }

        public void OnCancel()
        {
            if (cancelAction != null)
                cancelAction();
        }
    }
}
