/*
 * Adds the sending side of the RestSharp-backed client's requests. Timeouts are stored in seconds
 * and handed to RestSharp converted by SecondsToMilliseconds. Both Send overloads go through
 * Execute, which starts RestSharp's asynchronous call and queues the response onto the execution
 * manager. A request that is already aborted never sends and runs its cancel action at once
 * instead.
 */
using System;

using RestSharp;

using Lanvivia.Execution;

namespace Lanvivia.Networking
{
    public partial class RestManager
    {
        private partial class RestSharpClient
        {
            float IClient.ReadWriteTimeout
            {
                get { return ReadWriteTimeout; }
                set
                {
                    ReadWriteTimeout = value;
                    // Keeps the seconds value for the getter and also sets the RestSharp client's
                    // own timeout.
                    restClient.ReadWriteTimeout = SecondsToMilliseconds(value);
                }
            }

            private partial class Request
            {
                private Action cancelAction;
                private bool cancelled;

                float IRequest.ReadWriteTimeout
                {
                    get { return ReadWriteTimeout; }
                    set { ReadWriteTimeout = value; }
                }

                public IHandle Send(Action<IResponse> responseAction, Action cancelAction)
                {
                    return Execute<IRestResponse>(cancelAction,
                        (callback) => client.restClient.ExecuteAsync(request, callback),
                        (restResponse) => new Response(responseAction, restResponse, this));
                }

                public IHandle Send<TData>(Action<IResponse<TData>> responseAction, Action cancelAction) where TData : new()
                {
                    return Execute<IRestResponse<TData>>(cancelAction,
                        (callback) => client.restClient.ExecuteAsync<TData>(request, callback),
                        (restResponse) => new Response<TData>(responseAction, restResponse, this));
                }

                /// <summary>
                /// Sends the request; RestSharp answers on its own thread, and the response is
                /// handed to the execution manager so that its action runs on the main thread.
                /// </summary>
                private IHandle Execute<TRestResponse>(Action requestCancelAction, Func<Action<TRestResponse, RestRequestAsyncHandle>, RestRequestAsyncHandle> execute, Func<TRestResponse, IExecutable> createResponse)
                {
                    // Stored before the abort check, so OnCancelled can call it on the
                    // early-return path.
                    cancelAction = requestCancelAction;

                    if (aborted)
                    {
                        // Cancelled before it was sent
                        OnCancelled();
                        return this;
                    }

                    ExecutionManager executionManager = client.Manager.executionManager;
                    // The request's timeout is applied at each send, so a value changed after
                    // creation still takes effect.
                    request.ReadWriteTimeout = SecondsToMilliseconds(ReadWriteTimeout);

                    handle = execute((restResponse, asyncHandle) => executionManager.EnqueueExecution(() =>
                    {
                        // Once cancelled is set, a late response is dropped and the response
                        // action never runs.
                        if (cancelled)
                            return;

                        Complete();
                        createResponse(restResponse).Execute();
                    }));

                    return this;
                }

                private void OnCancelled()
                {
                    // Set before Complete, so any response callback already queued sees it and
                    // returns.
                    cancelled = true;
                    Complete();

                    if (cancelAction != null)
                        cancelAction();
                }
            }
        }
    }
}
