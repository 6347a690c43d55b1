/*
 * Times one session message exchange and forwards its outcome to subscribed events. Begin starts a
 * performance timing named after the message's runtime type and keeps its handle. OnResponse
 * raises responseAction and then calls OnComplete, which raises completeAction and ends the
 * timing; OnError ends the timing and returns the errorHandler result. Begin must run first, and a
 * second Begin before the timing ends replaces the stored handle.
 */
using System;

using Lanvivia.Helper;

namespace Lanvivia.Networking
{
    /// <summary>
    /// Fixes the type parameters to the base session interfaces, for callers that need no more
    /// specific types.
    /// </summary>
    public class SessionResponseOperation : SessionResponseOperation<ISessionMessage, ISessionMessageResponse, ITransportResponse>
    {
        public SessionResponseOperation()
        {
        }
    }

    public class SessionResponseOperation<TMessage, TMessageResponse, TTransportResponse> where TMessage : ISessionMessage where TMessageResponse : ISessionMessageResponse where TTransportResponse : ITransportResponse
    {
        public event Action<TMessage, TTransportResponse> completeAction;
        public event Action<TMessage, TTransportResponse, TMessageResponse> responseAction;
        public event Func<TMessage, TTransportResponse, bool> errorHandler;

        private IPerformanceCounterHandle performanceCounterHandle;

        public SessionResponseOperation()
        {
        }

        public void Begin(TMessage message)
        {
            performanceCounterHandle = PerformanceCounterHelper.BeginTiming("SessionCommand(" + message.GetType() + ")");
        }

        public void OnComplete(TMessage message, TTransportResponse transportResponse)
        {
            if (completeAction != null)
            {
                completeAction(message, transportResponse);
            }

            PerformanceCounterHelper.EndTiming(performanceCounterHandle);
        }

        public void OnResponse(TMessage message, TTransportResponse transportResponse, TMessageResponse response)
        {
            if (responseAction != null)
            {
                responseAction(message, transportResponse, response);
            }

            OnComplete(message, transportResponse);
        }

        public bool OnError(TMessage message, TTransportResponse transportResponse)
        {
            PerformanceCounterHelper.EndTiming(performanceCounterHandle);

            // Returns false when no handler is subscribed; with several handlers, the multicast
            // delegate returns only the last handler's result.
            return errorHandler != null && errorHandler(message, transportResponse);
        }
    }
}
