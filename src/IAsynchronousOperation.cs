using System;

namespace Lanvivia
{
    /// <summary>
    /// Receives the outcome of work that finishes later: one of complete, failed, exception or
    /// cancel.
    /// </summary>
    public interface IAsynchronousOperation
    {
        void OnComplete();

        void OnFailed(IError error);

        void OnException(Exception exception);

        void OnCancel();
    }

    /// <summary>
    /// The same, where completion carries a result.
    /// </summary>
    public interface IAsynchronousOperation<TResult>
    {
        void OnComplete(TResult result);

        void OnFailed(IError error);

        void OnException(Exception exception);

        void OnCancel();
    }
}
