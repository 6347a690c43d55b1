/*
 * Wraps RestSharp behind a manager that creates REST clients and serial request queues, and
 * registers each one as a managed object of the manager. A client builds requests, converting the
 * manager's own method and format enums and its timeouts in seconds into RestSharp's types. It
 * keeps each created request in a list until the request completes, so shutdown can abort and
 * cancel whatever is still outstanding. Responses wrap the RestSharp result and guard their
 * accessors on its status, so callers read Status first and only then the content, Error or
 * Exception. A RequestQueue sends one request at a time: the head of its linked list is in flight,
 * and each completion or cancellation removes it and sends the next. Serialisers reach RestSharp
 * through a small struct that forwards each call.
 */
using System;
using System.Net;
using System.Text;

using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

using Lanvivia.Execution;
using Lanvivia.Collections.Generic;

namespace Lanvivia.Networking
{
    public partial class RestManager : Manager
    {
        /// <summary>
        /// Category name taken from the full type name, so it changes if the class is renamed or
        /// moved to another namespace.
        /// </summary>
        public static readonly string LogCategory = typeof(RestManager).FullName;

        /// <summary>
        /// Selects the transport behind CreateClient; RestSharp is the enum's only member, and
        /// CreateClient throws NotImplementedException for any other value.
        /// </summary>
        public enum SubSystem { RestSharp };

        public RestManager()
        {}

        /// <summary>
        /// The queue is registered as a managed object of this manager before it is returned.
        /// </summary>
        public RequestQueue CreateQueue()
        {
            var requestQueue = new RequestQueue();
            RegisterManagedObject<RestManager, RequestQueue>(requestQueue);

            return requestQueue;
        }

        /// <summary>
        /// The subsystem is checked before anything is created, so an unsupported value throws
        /// without registering a client. With persistDeactivate left true the client is also passed
        /// to PersistManagedObject after registration; false skips only that step.
        /// </summary>
        public IClient CreateClient(string url, SubSystem subSystem = SubSystem.RestSharp, bool persistDeactivate = true)
        {
            if (subSystem != SubSystem.RestSharp)
                throw new NotImplementedException("Rest SubSystem " + subSystem + " is not implemented");

            var client = new RestSharpClient(url);
            RegisterManagedObject<RestManager, RestSharpClient>(client);

            if (persistDeactivate)
                PersistManagedObject(client);

            return client;
        }

        /// <summary>
        /// Filled in OnRegister after the base registration has run, so it stays null until the
        /// manager is registered.
        /// </summary>
        private ExecutionManager executionManager;

        protected override void OnRegister()
        {
            base.OnRegister();

            executionManager = Initialiser.AcquireManager<ExecutionManager>();
        }

        /// <summary>
        /// Carries only the message text RestSharp reported; ResponseCommon.Error builds a new
        /// instance from response.ErrorMessage on each read.
        /// </summary>
        public class Error : IError
        {
            public readonly string Message;

            public Error(string errorMessage)
            {
                Message = errorMessage;
            }

            public void Log()
            {
            }
        }

        /// <summary>
        /// Sends its requests strictly one after another. The linked list holds waiting requests in
        /// order, and its first node is the request being sent. A request leaves the list when its
        /// wrapped response or cancel callback finishes, and that starts the next one.
        /// </summary>
        public class RequestQueue : ManagedObject<RestManager>
        {
            /// <summary>
            /// Queue entry that pairs a transport request with the caller's callbacks. It is
            /// returned as an IHandle, so the caller can cancel it while it is still waiting or
            /// after it has been sent.
            /// </summary>
            private class Request : IHandle
            {
                private RequestQueue queue;
                /// <summary>
                /// Node of this request inside queue.queue, kept so Cancel can unlink a waiting
                /// request directly instead of searching the list.
                /// </summary>
                private System.Collections.Generic.LinkedListNode<Request> queueNode;

                private readonly Action<IResponse> ResponseAction;
                private readonly Action CancelAction;

                protected readonly IRequest SendRequest;
                /// <summary>
                /// Set once Send has handed the request to the transport; while it is non-null,
                /// Cancel goes through this handle instead of the queue.
                /// </summary>
                protected IHandle sendHandle;

                public Request(IRequest queuedRequest, Action<IResponse> queuedAction, Action queuedCancelAction)
                {
                    SendRequest = queuedRequest;
                    ResponseAction = queuedAction;
                    CancelAction = queuedCancelAction;
                }

                /// <summary>
                /// Calls to this method are compiled in only when ENABLE_VALIDATION is defined; it
                /// rejects a second initialisation and null owner arguments.
                /// </summary>
                [System.Diagnostics.Conditional("ENABLE_VALIDATION")]
                private void ValidateInitialise(RequestQueue ownerQueue, System.Collections.Generic.LinkedListNode<Request> ownerNode)
                {
                    if (queue != null)
                        throw new InvalidOperationException("Request has already been initialised");

                    if (ownerQueue == null)
                        throw new ArgumentNullException("ownerQueue");

                    if (ownerNode == null)
                        throw new ArgumentNullException("ownerNode");
                }

                /// <summary>
                /// EnqueueRequest calls this with the node returned by AddLast, so the request
                /// knows its queue and position before it can be sent.
                /// </summary>
                public void Initialise(RequestQueue ownerQueue, System.Collections.Generic.LinkedListNode<Request> ownerNode)
                {
                    queue = ownerQueue;
                    queueNode = ownerNode;
                }

                /// <summary>
                /// Compiled in only under ENABLE_VALIDATION; it checks that Initialise has already
                /// run.
                /// </summary>
                [System.Diagnostics.Conditional("ENABLE_VALIDATION")]
                protected void ValidateRequest()
                {
                    if (queue == null)
                        throw new InvalidOperationException("Request has not been initialised");
                }

                /// <summary>
                /// Both outcomes are wrapped so that completedAction, which advances the queue,
                /// runs only after the caller's response or cancel callback returns. The caller's
                /// callback therefore runs while this request is still the first node.
                /// </summary>
                public virtual void Send(Action completedAction)
                {
                    sendHandle = SendRequest.Send(
                        (response) =>
                        {
                            ResponseAction(response);
                            completedAction();
                        },
                        () => { OnCancel(completedAction); }
                    );
                }

                /// <summary>
                /// Cancel path shared by plain and data requests. The optional cancel callback runs
                /// first, then completedAction removes this request from the queue and sends the
                /// next.
                /// </summary>
                protected void OnCancel(Action completedAction)
                {
                    if (CancelAction != null)
                        CancelAction();

                    completedAction();
                }

                /// <summary>
                /// A sent request returns whatever the transport handle's Cancel returns, and the
                /// queue is not touched here. A waiting request runs its cancel callback and is
                /// unlinked directly, without being sent. Any other case returns false, for example
                /// a second Cancel on a request already removed.
                /// </summary>
                public bool Cancel()
                {
                    if (sendHandle != null)
                        return sendHandle.Cancel();

                    if (queueNode != null)
                    {
                        if (CancelAction != null)
                            CancelAction();

                        queue.queue.Remove(queueNode);
                        // Cleared so that a later Cancel returns false instead of trying to unlink
                        // the node again.
                        queueNode = null;
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Typed variant whose response is deserialised into TData. It passes null as the
            /// untyped response action because its overridden Send never uses ResponseAction and
            /// calls the typed callback instead.
            /// </summary>
            private class DataRequest<TData> : Request where TData : new()
            {
                private readonly Action<IResponse<TData>> dataResponseAction;

                public DataRequest(IRequest queuedRequest, Action<IResponse<TData>> queuedAction, Action queuedCancelAction)
                    : base(queuedRequest, null, queuedCancelAction)
                {
                    dataResponseAction = queuedAction;
                }

                /// <summary>
                /// Same wrapping as the base Send, but through the generic transport Send, so the
                /// response arrives as IResponse&lt;TData&gt;.
                /// </summary>
                public override void Send(Action completedAction)
                {
                    sendHandle = SendRequest.Send<TData>(
                        (response) =>
                        {
                            dataResponseAction(response);
                            completedAction();
                        },
                        () => { OnCancel(completedAction); }
                    );
                }
            }

            /// <summary>
            /// Waiting and in-flight requests in send order; Request.Cancel reaches into this field
            /// to unlink a waiting request.
            /// </summary>
            private LinkedList<Request> queue = new LinkedList<Request>();

            public RequestQueue()
            {}

            /// <summary>
            /// The returned handle is the queue entry, not the transport's handle, so cancelling it
            /// also works while the request is still waiting.
            /// </summary>
            public IHandle QueueRequest(IRequest request, Action<IResponse> responseAction, Action cancelAction)
            {
                return EnqueueRequest(new Request(request, responseAction, cancelAction));
            }

            public IHandle QueueRequest<TData>(IRequest request, Action<IResponse<TData>> responseAction, Action cancelAction) where TData : new()
            {
                return EnqueueRequest(new DataRequest<TData>(request, responseAction, cancelAction));
            }

            /// <summary>
            /// The request gets its node before the send check. Example: with one request in
            /// flight, a second one makes Count 2 and waits; when the first completes, ProcessQueue
            /// sends it.
            /// </summary>
            private IHandle EnqueueRequest(Request request)
            {
                request.Initialise(this, queue.AddLast(request));

                // The first request in the queue is the one being sent
                if (queue.Count == 1)
                    ProcessQueue();

                return request;
            }

            /// <summary>
            /// Sends the head with a completion that removes it and recurses, so requests go out in
            /// order one at a time. An empty list ends the chain, and the next EnqueueRequest
            /// restarts it when Count becomes 1.
            /// </summary>
            private void ProcessQueue()
            {
                if (queue.Count > 0)
                {
                    queue.First.Value.Send(() =>
                    {
                        queue.RemoveFirst();
                        ProcessQueue();
                    });
                }
            }
        }

        private partial class RestSharpClient : ManagedObject<RestManager>, IClient
        {
            public static readonly string LogCategory = typeof(RestSharpClient).FullName;

            /// <summary>
            /// Read side shared by both response classes, over a plain or typed RestSharp response.
            /// Status decides what else may be read: Exception, Error and the content members each
            /// throw InvalidOperationException unless the RestSharp state matches.
            /// </summary>
            public class ResponseCommon<TRestResponse> where TRestResponse : IRestResponse
            {
                protected TRestResponse response;
                protected IRequest request;

                /// <summary>
                /// Built by Headers on first access and reused on every later access.
                /// </summary>
                private Dictionary<string, object> headerObjectsByFieldName;

                public ResponseCommon(TRestResponse restResponse, IRequest invokingRequest)
                {
                    response = restResponse;
                    request  = invokingRequest;
                }

                public IRequest Request
                {
                    get { return request; }
                }

                /// <summary>
                /// An ErrorException takes precedence over the RestSharp status, so such a response
                /// reports Exception even if RestSharp marked it Completed or Error. Any other
                /// RestSharp status, such as Aborted or None, throws.
                /// </summary>
                public ResponseStatus Status
                {
                    get
                    {
                        if (response.ErrorException != null)
                            return ResponseStatus.Exception;

                        switch (response.ResponseStatus)
                        {
                            case RestSharp.ResponseStatus.Completed:    return ResponseStatus.Completed;
                            case RestSharp.ResponseStatus.Error:        return ResponseStatus.Error;
                            case RestSharp.ResponseStatus.TimedOut:     return ResponseStatus.TimedOut;

                            default: throw new InvalidOperationException("Unexpected response status: " + response.ResponseStatus + " from RestSharp");
                        }
                    }
                }

                /// <summary>
                /// Throws unless RestSharp recorded an exception, so read it only after Status
                /// returned Exception.
                /// </summary>
                public Exception Exception
                {
                    get
                    {
                        if (response.ErrorException == null)
                            throw new InvalidOperationException("Execption has not been set. Check Status for 'Exception' before calling");

                        return response.ErrorException;
                    }
                }

                /// <summary>
                /// Checks RestSharp's status directly rather than Status, so a response with both
                /// an exception and an Error status still returns an Error here.
                /// </summary>
                public Error Error
                {
                    get
                    {
                        if (response.ResponseStatus != RestSharp.ResponseStatus.Error)
                            throw new InvalidOperationException("Error has not been set. Check Status for 'Error' before calling");

                        return new Error(response.ErrorMessage);
                    }
                }

                /// <summary>
                /// Guard used by every content-side member. Only a Completed RestSharp status
                /// passes, whatever the HTTP status code is, so a 404 reply still passes.
                /// </summary>
                protected void CheckCompleted()
                {
                    if (response.ResponseStatus != RestSharp.ResponseStatus.Completed)
                        throw new InvalidOperationException("The request did not complete. Check Status for 'Completed' before calling");
                }

                public byte[] RawBytes
                {
                    get
                    {
                        CheckCompleted();
                        return response.RawBytes;
                    }
                }

                public string Content
                {
                    get
                    {
                        CheckCompleted();
                        return response.Content;
                    }
                }

                public string ContentType
                {
                    get
                    {
                        CheckCompleted();
                        return response.ContentType;
                    }
                }

                public long ContentLength
                {
                    get
                    {
                        CheckCompleted();
                        return response.ContentLength;
                    }
                }

                public string ContentEncoding
                {
                    get
                    {
                        CheckCompleted();
                        return response.ContentEncoding;
                    }
                }

                public HttpStatusCode StatusCode
                {
                    get
                    {
                        CheckCompleted();
                        return response.StatusCode;
                    }
                }

                /// <summary>
                /// Reads through StatusCode, so it also requires a completed response;
                /// HttpStatusCode.NotFound gives 404.
                /// </summary>
                public int StatusCodeValue
                {
                    get
                    {
                        return (int) StatusCode;
                    }
                }

                /// <summary>
                /// Looks up the header named EC and returns null when the header is absent or its
                /// value is not a string. Because it reads Headers, it throws for a response that
                /// did not complete.
                /// </summary>
                public string ErrorCode
                {
                    get
                    {
                        object result;
                        if (Headers.TryGetValue("EC", out result))
                            return result as string;
                        return null;
                    }
                }


                /// <summary>
                /// Built once from the RestSharp headers and cached, so the completion check runs
                /// only on that first build. A parameter that is not an HttpHeader throws, and a
                /// repeated header name makes Dictionary.Add throw ArgumentException. The same
                /// mutable dictionary is returned each time, so a caller's edits are seen by
                /// ErrorCode and ReadOnlyHeaders.
                /// </summary>
                public Dictionary<string, object> Headers
                {
                    get
                    {
                        if (headerObjectsByFieldName == null)
                        {
                            CheckCompleted();

                            headerObjectsByFieldName = new Dictionary<string, object>();
                            foreach (var header in response.Headers)
                            {
                                if (header.Type != ParameterType.HttpHeader)
                                    throw new InvalidOperationException("Unexpected header type " + header.Type + " found for " + header.Name);

                                headerObjectsByFieldName.Add(header.Name, header.Value);
                            }
                        }
                        return headerObjectsByFieldName;
                    }
                }

                /// <summary>
                /// Same instance as Headers, typed read-only; it still changes when something is
                /// changed through Headers.
                /// </summary>
                public IReadOnlyDictionary<string, object> ReadOnlyHeaders
                {
                    get
                    {
                        return Headers;
                    }
                }

            }

            /// <summary>
            /// Untyped response that is also an IExecutable. Execute hands the response to the
            /// completion action, so the caller's callback runs when Execute is called, not when
            /// the response is built. The explicit interface members only forward to
            /// ResponseCommon.
            /// </summary>
            public class Response : ResponseCommon<IRestResponse>, IResponse, IExecutable, ITransportResponse
            {
                private Action<IResponse> completionAction;

                public Response(Action<IResponse> action, IRestResponse restResponse, IRequest request)
                :   base(restResponse, request)
                {
                    // A null action is rejected at construction, so Execute never invokes a null
                    // delegate.
                    if (action == null)
                        throw new InvalidOperationException("Responses with no action are not supported");

                    completionAction = action;
                }

                public void Execute()
                {
                    completionAction(this);
                }

                IRequest IResponse.Request
                {
                    get { return Request; }
                }

                ResponseStatus IResponse.Status
                {
                    get { return Status; }
                }

                Exception IResponse.Exception
                {
                    get { return Exception; }
                }

                Error IResponse.Error
                {
                    get { return Error; }
                }

                byte[] IResponse.RawBytes
                {
                    get { return RawBytes; }
                }

                string IResponse.Content
                {
                    get { return Content; }
                }

                string IResponse.ContentType
                {
                    get { return ContentType; }
                }

                long IResponse.ContentLength
                {
                    get { return ContentLength; }
                }

                string IResponse.ContentEncoding
                {
                    get { return ContentEncoding; }
                }

                HttpStatusCode IResponse.StatusCode
                {
                    get { return StatusCode; }
                }

                IReadOnlyDictionary<string, object> IResponse.ReadOnlyHeaders
                {
                    get { return ReadOnlyHeaders; }
                }

                Dictionary<string, object> IResponse.Headers
                {
                    get { return Headers; }
                }



                int ITransportResponse.StatusCodeValue
                {
                    get
                    {
                        return StatusCodeValue;
                    }
                }

                string ITransportResponse.ErrorCode
                {
                    get
                    {
                        return ErrorCode;
                    }
                }
            }

            /// <summary>
            /// Typed counterpart of Response that adds Data. It also implements IResponse, so it
            /// can be handled where only the untyped members are needed.
            /// </summary>
            public class Response<TData> : ResponseCommon<IRestResponse<TData>>, IResponse<TData>, IExecutable, IResponse, ITransportResponse where TData : new()
            {
                private Action<IResponse<TData>> completionAction;

                public Response(Action<IResponse<TData>> action, IRestResponse<TData> restResponse, IRequest request)
                :   base(restResponse, request)
                {
                    if (action == null)
                        throw new InvalidOperationException("Responses with no action are not supported");

                    completionAction = action;
                }

                public void Execute()
                {
                    completionAction(this);
                }

                /// <summary>
                /// The deserialised body. Like the content members it requires a completed
                /// response, and it returns whatever RestSharp's Data holds.
                /// </summary>
                public TData Data
                {
                    get
                    {
                        CheckCompleted();
                        return response.Data;
                    }
                }

                IRequest IResponse.Request
                {
                    get { return Request; }
                }

                ResponseStatus IResponse.Status
                {
                    get { return Status; }
                }

                Exception IResponse.Exception
                {
                    get { return Exception; }
                }

                Error IResponse.Error
                {
                    get { return Error; }
                }

                byte[] IResponse.RawBytes
                {
                    get { return RawBytes; }
                }

                string IResponse.Content
                {
                    get { return Content; }
                }

                string IResponse.ContentType
                {
                    get { return ContentType; }
                }

                long IResponse.ContentLength
                {
                    get { return ContentLength; }
                }

                string IResponse.ContentEncoding
                {
                    get { return ContentEncoding; }
                }

                HttpStatusCode IResponse.StatusCode
                {
                    get { return StatusCode; }
                }

                IReadOnlyDictionary<string, object> IResponse.ReadOnlyHeaders
                {
                    get { return ReadOnlyHeaders; }
                }

                Dictionary<string, object> IResponse.Headers
                {
                    get { return Headers; }
                }



                int ITransportResponse.StatusCodeValue
                {
                    get
                    {
                        return StatusCodeValue;
                    }
                }

                string ITransportResponse.ErrorCode
                {
                    get
                    {
                        return ErrorCode;
                    }
                }
            }

            /// <summary>
            /// Adapts an ISerialiser to RestSharp's serializer and deserializer interfaces by
            /// forwarding each call. The struct holds only the interface reference, so every copy
            /// handed to RestSharp writes RootElement, Namespace and DateFormat through to the same
            /// serialiser object.
            /// </summary>
            private struct RestSharpSerialiser : ISerializer, IDeserializer, RestSharp.Serialization.Xml.IXmlSerializer
            {
                private ISerialiser restSerialiser;

                public RestSharpSerialiser(ISerialiser serialiser)
                {
                    restSerialiser = serialiser;
                }

                public string Serialize(object requestObject)
                {
                    return restSerialiser.Serialise(requestObject);
                }

                /// <summary>
                /// Deserialises from the response's Content string, not from its raw bytes.
                /// </summary>
                public T Deserialize<T>(IRestResponse response)
                {
                    return restSerialiser.Deserialise<T>(response.Content);
                }

                public string RootElement
                {
                    get { return restSerialiser.RootElement; }
                    set { restSerialiser.RootElement = value;}
                }

                public string Namespace
                {
                    get { return restSerialiser.Namespace; }
                    set { restSerialiser.Namespace = value; }
                }

                public string DateFormat
                {
                    get { return restSerialiser.DateFormat; }
                    set { restSerialiser.DateFormat = value; }
                }

                /// <summary>
                /// Reports the wrapped serialiser's RequestContentType, and the setter throws, so
                /// the content type can only come from the ISerialiser.
                /// </summary>
                public string ContentType
                {
                    get { return restSerialiser.RequestContentType; }
                    set { throw new InvalidOperationException("Unexpected call to ContentType.set from RestSharp"); }
                }
            }

            public float ReadWriteTimeout;

            private RestClient restClient;
            /// <summary>
            /// Every request this client created that has not yet passed through RequestComplete;
            /// CancelAllRequests drains it on shutdown.
            /// </summary>
            private List<Request> requestList = new List<Request>();

            public RestSharpClient(string url)
            {
                restClient = new RestClient(url);
            }

            /// <summary>
            /// Matches by name, ignoring case: RequestFormat.XML parses to DataFormat.Xml and
            /// RequestFormat.Json parses to DataFormat.Json.
            /// </summary>
            private static DataFormat ConvertRequestFormat(RequestFormat format)
            {
                return (DataFormat)Enum.Parse(typeof(DataFormat), format.ToString(), true);
            }

            /// <summary>
            /// Upper-cases the name to match RestSharp's method names; for example,
            /// RequestMethod.Patch becomes PATCH and parses to Method.PATCH. A name with no
            /// RestSharp counterpart makes Enum.Parse throw ArgumentException.
            /// </summary>
            private static RestSharp.Method ConvertMethod(RequestMethod method)
            {
                return (RestSharp.Method)Enum.Parse(typeof(RestSharp.Method), method.ToString().ToUpper());
            }

            /// <summary>
            /// Each created request is recorded in requestList before it is returned, so shutdown
            /// can reach it even if it was never sent.
            /// </summary>
            public IRequest CreateRequest(RequestMethod method)
            {
                var request = new Request(this, ConvertMethod(method));
                requestList.Add(request);
                return request;
            }


            public IRequest CreateRequest(string resource, RequestMethod method)
            {
                var request = new Request(this, resource, ConvertMethod(method));
                requestList.Add(request);
                return request;
            }

            /// <summary>
            /// One adapter is registered under each content type the serialiser lists; for a
            /// JsonSerialiserCommon that means five types.
            /// </summary>
            public void AddResponseSerialiser(ISerialiser serialiser)
            {
                var restSerialiser = new RestSharpSerialiser(serialiser);

                foreach (var contentType in serialiser.ResponseContentTypeList)
                {
                    restClient.AddHandler(contentType, restSerialiser);
                }
            }

            /// <summary>
            /// The cast truncates toward zero: 2.5 seconds gives 2500, and 0.0009 seconds gives 0.
            /// </summary>
            private static int SecondsToMilliseconds(float seconds)
            {
                return (int)(seconds * 1000.0f);
            }

            private static float MillisecondsToSeconds(int milliseconds)
            {
                return milliseconds / 1000.0f;
            }

            /// <summary>
            /// Exposed in seconds while RestSharp stores milliseconds; setting 1.5 stores 1500,
            /// which reads back as 1.5.
            /// </summary>
            public float Timeout
            {
                get { return MillisecondsToSeconds(restClient.Timeout); }
                set { restClient.Timeout = SecondsToMilliseconds(value); }
            }

            private partial class Request : IRequest, IHandle, ITransportRequest
            {
                public float ReadWriteTimeout;

                private RestRequest request;
                private RestSharpClient client;
                /// <summary>
                /// RestSharp's async handle. Cancel and Abort treat a null value as not started,
                /// and Complete clears it again.
                /// </summary>
                private RestRequestAsyncHandle handle;
                /// <summary>
                /// Set by Abort on a request that has not started; Cancel then completes such a
                /// request without sending it.
                /// </summary>
                private bool aborted;

                /// <summary>
                /// Both constructors make JSON the default body format; setting Format changes it
                /// afterwards.
                /// </summary>
                public Request(RestSharpClient ownerClient, RestSharp.Method method)
                {
                    client = ownerClient;
                    request = new RestRequest(method);
                    request.RequestFormat = DataFormat.Json;
                }

                public Request(RestSharpClient ownerClient, string resource, RestSharp.Method method)
                {
                    client = ownerClient;
                    request = new RestRequest(resource, method);
                    request.RequestFormat = DataFormat.Json;
                }

                public RequestFormat Format
                {
                    set { request.RequestFormat = ConvertRequestFormat(value); }
                }

                /// <summary>
                /// Each of these setters wraps the given serialiser in a new RestSharpSerialiser
                /// adapter, replacing the request's previous one.
                /// </summary>
                public IJsonSerialiser JsonSerialiser
                {
                    set { request.JsonSerializer = new RestSharpSerialiser(value); }
                }

                public IXmlSerialiser XmlSerialiser
                {
                    set { request.XmlSerializer = new RestSharpSerialiser(value); }
                }

                public void AddBody(object body)
                {
                    request.AddBody(body);
                }

                public void AddHeader(string name, string value)
                {
                    request.AddHeader(name, value);
                }

                public void AddQueryParameter(string name, string value)
                {
                    request.AddParameter(name, value, ParameterType.QueryString);
                }

                public void AddUrlSegmentParameter(string name, string value)
                {
                    request.AddParameter(name, value, ParameterType.UrlSegment);
                }

                /// <summary>
                /// Built by the client's RestClient from its base URL plus this request's resource
                /// and parameters, so it reflects the parameters added so far.
                /// </summary>
                public string Uri
                {
                    get { return client.restClient.BuildUri(request).ToString(); }
                }

                /// <summary>
                /// Every parameter, of any type, rendered with its ToString and joined by single
                /// spaces.
                /// </summary>
                public string Content
                {
                    get
                    {
                        return string.Join(" ", request.Parameters.ConvertAll((item) => { return item.ToString(); }).ToArray());
                    }
                }

                /// <summary>
                /// Builds a fresh dictionary on each read, from the HttpHeader parameters only. A
                /// header name added twice makes Add throw ArgumentException, and changes to the
                /// result do not reach the request.
                /// </summary>
                public Dictionary<string, object> Headers
                {
                    get
                    {
                        var parameters = request.Parameters;
                        var headers = new Dictionary<string, object>();

                        foreach (var header in parameters)
                        {
                            if (header.Type == ParameterType.HttpHeader)
                                headers.Add(header.Name, header.Value);
                        }

                        return headers;
                    }
                }

                public float Timeout
                {
                    get { return MillisecondsToSeconds(request.Timeout); }
                    set { request.Timeout = SecondsToMilliseconds(value); }
                }

                /// <summary>
                /// Returns true when it acted. A flagged request that never started goes through
                /// Complete, which removes it from the client's list. A request that has neither
                /// started nor been flagged returns false and stays listed.
                /// </summary>
                public bool Cancel()
                {
                    if (handle != null)
                    {
                        // We've already started - abort it; its response is then ignored
                        handle.Abort();
                        OnCancelled();
                        return true;
                    }

                    if (aborted)
                    {
                        // We never started, but we were aborted, so let's complete
                        Complete();
                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// Only flags a request that has not started; a started one is left for Cancel,
                /// which aborts its RestSharp handle.
                /// </summary>
                public void Abort()
                {
                    if (handle == null)
                    {
                        // We've not actually started, so just set a flag so we
                        // can abort it as soon as the Send callback is made
                        aborted = true;
                    }
                }

                /// <summary>
                /// Removes this request from the client's requestList; the drain loop in
                /// CancelAllRequests depends on this to make progress.
                /// </summary>
                private void Complete()
                {
                    client.RequestComplete(this);

                    // RestSharp handle will be destroyed by now
                    handle = null;
                }

                /// <summary>
                /// Lists only header and body parameters, one per line as name : value; query and
                /// URL segment parameters are left out.
                /// </summary>
                private static string CreateRequestContentString(RestRequest request)
                {
                    var requestBody = new StringBuilder();

                    foreach (var item in request.Parameters)
                    {
                        switch (item.Type)
                        {
                            case ParameterType.HttpHeader:
                            case ParameterType.RequestBody:
                            {
                                requestBody.Append(item.Name);
                                requestBody.Append(" : ");
                                requestBody.AppendLine(item.Value.ToString());
                            }
                            break;
                        }
                    }

                    return requestBody.ToString();
                }
            }

            /// <summary>
            /// List&lt;T&gt;.Remove does nothing when the request is no longer listed.
            /// </summary>
            private void RequestComplete(Request request)
            {
                requestList.Remove(request);
            }

            /// <summary>
            /// Works in two passes: first flag every request that has not started, then repeatedly
            /// cancel whichever request is first in the list. The while loop depends on each Cancel
            /// removing its request from requestList; a flagged request does so through Complete.
            /// </summary>
            private void CancelAllRequests()
            {
                // We need to notify of any outstanding requests that they've been aborted
                foreach (var request in requestList)
                {
                    request.Abort();
                }

                // We need to process, in order, any oustanding requests so that they can 
                // detect that they've been aborted
                while (requestList.Count > 0)
                {
                    var firstRequest = requestList[0];
                    firstRequest.Cancel();
                }
            }

            /// <summary>
            /// Outstanding requests are cancelled before the base shutdown runs.
            /// </summary>
            public override void OnShutdown()
            {
                CancelAllRequests();
                base.OnShutdown();
            }
        }

        /// <summary>
        /// Names are parsed case-insensitively into RestSharp's DataFormat, so a new member needs a
        /// DataFormat value with the same name.
        /// </summary>
        public enum RequestFormat
        {
            Json,
            XML
        }

        /// <summary>
        /// Each name, upper-cased, must match a RestSharp.Method value, or ConvertMethod throws.
        /// </summary>
        public enum RequestMethod
        {
            Get,
            Post,
            Put,
            Delete,
            Head,
            Options,
            Patch,
            Merge
        }

        /// <summary>
        /// Exception has no RestSharp status of its own; ResponseCommon.Status reports it whenever
        /// RestSharp recorded an ErrorException.
        /// </summary>
        public enum ResponseStatus
        {
            Completed,
            Exception,
            Error,
            TimedOut
        }

        /// <summary>
        /// RequestContentType feeds the ContentType of the RestSharp adapter, and
        /// ResponseContentTypeList decides which response content types AddResponseSerialiser
        /// registers the serialiser for.
        /// </summary>
        public interface ISerialiser
        {
            string Serialise(object requestObject);
            TObject Deserialise<TObject>(string responseData);

            string RootElement { get; set; }
            string Namespace { get; set; }
            string DateFormat { get; set; }

            string RequestContentType { get; }
            List<string> ResponseContentTypeList { get; }
        }

        /// <summary>
        /// Base for JSON serialisers: subclasses supply Serialise and Deserialise, while the
        /// content types are set here and can be overridden.
        /// </summary>
        public abstract class JsonSerialiserCommon : IJsonSerialiser, ISerialiser
        {
            public abstract string Serialise(object jsonObject);
            public abstract TData Deserialise<TData>(string json);

            protected JsonSerialiserCommon()
            {}

            public string RootElement { get; set; }
            public string Namespace { get; set; }
            public string DateFormat { get; set; }

            public virtual string RequestContentType
            {
                get
                {
                    return "application/json";
                }
            }

            /// <summary>
            /// A new list is built on every read, so changing a returned list affects neither later
            /// reads nor registration.
            /// </summary>
            public virtual List<string> ResponseContentTypeList
            {
                get
                {
                    return new List<string>()
                    {
                        "application/json",
                        "text/json",
                        "text/x-json",
                        "text/javascript",
                        "*+json"
                    };
                }
            }
        }

        public interface IClient
        {
            IRequest CreateRequest(RequestMethod method);
            IRequest CreateRequest(string resource, RequestMethod method);

            void AddResponseSerialiser(ISerialiser serialiser);

            float Timeout { get; set; }
            float ReadWriteTimeout { get; set; }
        }

        /// <summary>
        /// Created by IClient.CreateRequest. Send and Send&lt;TData&gt; each return a handle for
        /// cancellation, and RequestQueue calls them with its own wrapped callbacks.
        /// </summary>
        public interface IRequest : ITransportRequest
        {
            RequestFormat Format { set; }
            IJsonSerialiser JsonSerialiser { set; }
            IXmlSerialiser XmlSerialiser { set; }

            void AddBody(object body);
            void AddHeader(string name, string value);
            void AddQueryParameter(string name, string value);
            void AddUrlSegmentParameter(string name, string value);

            string Uri { get; }
            string Content { get; }

            Dictionary<string, object> Headers { get; }

            float Timeout { get; set; }
            float ReadWriteTimeout { get; set; }

            IHandle Send(Action<IResponse> responseAction, Action cancelAction);
            IHandle Send<TData>(Action<IResponse<TData>> responseAction, Action cancelAction) where TData : new();
        }

        public interface IResponse : ITransportResponse
        {
            IRequest Request { get; }
            ResponseStatus Status { get; }

            Exception Exception { get; }
            Error Error { get; }

            byte[] RawBytes { get; }
            string Content { get; }

            string ContentType { get; }
            long ContentLength { get; }
            string ContentEncoding { get; }
            HttpStatusCode StatusCode { get; }

            IReadOnlyDictionary<string, object> ReadOnlyHeaders { get; }
            Dictionary<string, object> Headers { get; }
        }

        public interface IResponse<TData> : IResponse, ITransportResponse where TData : new()
        {
            TData Data { get; }
        }
    }
}
