/*
 * Tests the REST manager's clients, requests, queues and session response operation against a real
 * HTTP listener on the loopback address. LocalServer takes requests on a background thread,
 * records each as one line, and replies through the replaceable Answer delegate. When Answer is
 * Hold, no reply is sent, so the request stays open until it is cancelled or times out. Each test
 * starts the game scene, makes a persisted client for the server, sends requests, and steps frames
 * until callbacks write to happened or to locals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Game;
using Lanvivia;
using Lanvivia.Networking;
using Lanvivia.Json;
using UnityEngine;
using Xunit;
using static Lanvivia.Networking.RestManager;

namespace Tests
{
    /// <summary>
    /// Serialised by ItemSerialiser as {"Name":...}, so the test server's default reply reads back
    /// as an Item named "answer".
    /// </summary>
    public class Item
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Has no members; it serves as both the sent message and the response in the session test, and
    /// its full type name appears in the timing line that test counts.
    /// </summary>
    public class ItemMessage : ISessionMessage, ISessionMessageResponse
    {
    }

    /// <summary>
    /// A local HTTP server on a free port: it records each request and answers as the test says.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Written on the listener thread and read on the test thread, so every access goes through
        /// a lock on this list.
        /// </summary>
        private readonly List<string> received = new List<string>();
        /// <summary>
        /// The URL ends with '/', so relative resources such as "items/2" are appended directly, as
        /// put.Uri shows.
        /// </summary>
        public readonly string Url = "http://" + IPAddress.Loopback + ":" + FreePort() + "/";
        /// <summary>
        /// Read by the listener thread for each request, so a replacement applies from the next
        /// request on. Exceptions it throws are swallowed in Listen.
        /// </summary>
        public Action<HttpListenerContext> Answer = (context) => Reply(context, 200, "{\"Name\":\"answer\"}");

        public LocalServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread, so it does not keep the process alive if the server is never
            // disposed.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding port 0 makes the system choose an unused port. Its number is read and the port
        /// released. ErrorsGiveTheirStatus also uses this to build a URL nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public string[] Received
        {
            // Returns a copy taken under the lock, so the caller can enumerate it while the thread
            // keeps adding.
            get { lock (received) return received.ToArray(); }
        }

        /// <summary>
        /// headers holds name, value pairs. Adding the same name twice is how
        /// ResponsesGiveTheirContentHeadersAndTypedData gets "1, 2". The content type is always
        /// text/x-item, which is the type ItemSerialiser claims for responses.
        /// </summary>
        public static void Reply(HttpListenerContext context, int status, string body, params string[] headers)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/x-item";
            for (int index = 0; index < headers.Length; index += 2)
                context.Response.Headers.Add(headers[index], headers[index + 1]);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Each line is "method pathAndQuery X-Test contentType body", separated by spaces, with
        /// missing parts empty. A bare GET therefore ends in three spaces: "GET /items/1?page=2
        /// ". Once Dispose closes the listener, GetContext throws and the outer catch ends the
        /// thread.
        /// </summary>
        private void Listen()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    HttpListenerRequest request = context.Request;
                    string body = new StreamReader(request.InputStream).ReadToEnd();
                    lock (received)
                        received.Add(request.HttpMethod + " " + request.Url.PathAndQuery + " " + request.Headers["X-Test"] + " " + request.ContentType + " " + body);
                    try { Answer(context); } catch (Exception) { }
                }
            }
            catch (Exception)
            {
                // Closed
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// Plain JSON with no type information. Its response content type list names text/x-item, and
    /// adding it to the client is what fills typed Data in the tests.
    /// </summary>
    public class ItemSerialiser : JsonSerialiserCommon, IXmlSerialiser
    {
        public override string Serialise(object item)
        {
            return JsonDotNetHelper.SerialiseObject(item, false, JsonTypeHandling.None, false);
        }

        public override TData Deserialise<TData>(string json)
        {
            return JsonDotNetHelper.DeserialiseObject<TData>(json, false, JsonTypeHandling.None);
        }

        public override Lanvivia.Collections.Generic.List<string> ResponseContentTypeList
        {
            get { return new Lanvivia.Collections.Generic.List<string> { "text/x-item" }; }
        }
    }

    public class XmlItemSerialiser : ItemSerialiser
    {
        public override string Serialise(object item)
        {
            // Builds the XML by hand, so it takes only Item bodies and writes Name unescaped.
            return "<Name>" + ((Item)item).Name + "</Name>";
        }

        public override string RequestContentType
        {
            get { return "application/xml"; }
        }
    }

    public class RestTests : HostTest
    {
        private readonly LocalServer server = new LocalServer();
        private readonly RestManager restManager;
        /// <summary>
        /// Made without the persistence flag; OnlyPersistedClientsSurviveDeactivation shows a
        /// client made this way survives a scene change.
        /// </summary>
        private readonly IClient client;
        /// <summary>
        /// Callback log: "name status" for responses (HttpStatusCode.OK prints as "OK") and "name
        /// cancelled" for cancels.
        /// </summary>
        private readonly List<string> happened = new List<string>();

        public RestTests()
        {
            GameInitialiser initialiser = StartScene<GameInitialiser>();
            // RestManager is read only after the asset scene exists.
            StepUntil(() => initialiser.AssetScene != null);
            restManager = initialiser.RestManager;
            client = restManager.CreateClient(server.Url);
        }

        public override void Dispose()
        {
            // Closes the listener first, so its thread stops before the scene is torn down.
            server.Dispose();
            base.Dispose();
        }

        private IHandle Send(IRequest request, string name)
        {
            return request.Send((response) => happened.Add(name + " " + response.StatusCode), () => happened.Add(name + " cancelled"));
        }

        /// <summary>
        /// Never writes a reply or closes the response, so the request stays pending on the client.
        /// </summary>
        private void Hold(HttpListenerContext context)
        {
        }

        [Fact]
        public void RequestsReachTheServerAsBuilt()
        {
            IRequest get = client.CreateRequest("items/{id}", RequestMethod.Get);
            get.AddUrlSegmentParameter("id", "1");
            get.AddQueryParameter("page", "2");
            IRequest json = client.CreateRequest("items", RequestMethod.Post);
            json.JsonSerialiser = new ItemSerialiser();
            json.AddBody(new Item { Name = "json" });
            IRequest xml = client.CreateRequest("items", RequestMethod.Post);
            xml.Format = RequestFormat.XML;
            xml.XmlSerialiser = new XmlItemSerialiser();
            xml.AddBody(new Item { Name = "xml" });
            IRequest put = client.CreateRequest("items/{id}", RequestMethod.Put);
            put.AddUrlSegmentParameter("id", "2");
            put.AddHeader("X-Test", "put");
            IRequest delete = client.CreateRequest("items/{id}", RequestMethod.Delete);
            delete.AddUrlSegmentParameter("id", "3");
            delete.AddHeader("X-Test", "delete");

            Assert.Equal(server.Url + "items/2", put.Uri);
            Assert.Equal("put", put.Headers["X-Test"]);
            foreach (IRequest request in new[] { get, json, xml, put, delete })
                Send(request, "sent");
            // Requests may reach the server in any order, so the recorded lines are sorted
            // ordinally before they are compared.
            StepUntil(() => happened.Count == 5);

            Assert.Equal(new[]
            {
                "DELETE /items/3 delete  ",
                "GET /items/1?page=2   ",
                "POST /items  application/json {\"Name\":\"json\"}",
                "POST /items  application/xml <Name>xml</Name>",
                "PUT /items/2 put  ",
            }, server.Received.OrderBy(line => line, StringComparer.Ordinal));
            Assert.All(happened, line => Assert.Equal("sent OK", line));
        }

        [Fact]
        public void ResponsesGiveTheirContentHeadersAndTypedData()
        {
            // The "EC" header is expected to surface as ErrorCode "E42", and the two X-Repeat
            // values are joined into "1, 2".
            server.Answer = (context) => LocalServer.Reply(context, 200, "{\"Name\":\"answer\"}", "EC", "E42", "X-Repeat", "1", "X-Repeat", "2");
            client.AddResponseSerialiser(new ItemSerialiser());
            IResponse<Item> answer = null;

            client.CreateRequest("items", RequestMethod.Get).Send<Item>((response) => answer = response, null);
            StepUntil(() => answer != null);

            Assert.Equal(ResponseStatus.Completed, answer.Status);
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal(200, answer.StatusCodeValue);
            Assert.Equal("{\"Name\":\"answer\"}", answer.Content);
            Assert.Equal(Encoding.UTF8.GetBytes(answer.Content), answer.RawBytes);
            Assert.Equal("text/x-item", answer.ContentType);
            // The UTF-8 length of {"Name":"answer"}: 1 + 6 + 1 + 8 + 1 = 17 bytes.
            Assert.Equal(17, answer.ContentLength);
            Assert.Equal("", answer.ContentEncoding);
            Assert.Equal("1, 2", answer.Headers["X-Repeat"]);
            Assert.Equal("E42", answer.ErrorCode);
            Assert.Equal("answer", answer.Data.Name);
        }

        [Fact]
        public void ErrorsGiveTheirStatus()
        {
            server.Answer = (context) => LocalServer.Reply(context, 404, "");
            IClient unreachable = restManager.CreateClient("http://" + IPAddress.Loopback + ":" + LocalServer.FreePort() + "/");
            var answers = new IResponse[3];

            client.CreateRequest(RequestMethod.Get).Send((response) => answers[0] = response, null);
            unreachable.CreateRequest(RequestMethod.Get).Send((response) => answers[1] = response, null);
            StepUntil(() => answers[0] != null && answers[1] != null);
            // Answer switches to Hold only after the first two responses are in, so only the third
            // request waits for the 0.1 timeout.
            server.Answer = Hold;
            client.Timeout = 0.1f;
            client.CreateRequest(RequestMethod.Get).Send((response) => answers[2] = response, null);
            StepUntil(() => answers[2] != null);

            Assert.Equal(ResponseStatus.Completed, answers[0].Status);
            // A 404 is still a completed response. Only transport failures give the Exception
            // status, and for those StatusCode throws.
            Assert.Equal(HttpStatusCode.NotFound, answers[0].StatusCode);
            Assert.Equal(ResponseStatus.Exception, answers[1].Status);
            Assert.NotNull(answers[1].Exception);
            Assert.NotNull(answers[1].Error.Message);
            Assert.Throws<InvalidOperationException>(() => answers[1].StatusCode);
            Assert.Equal(ResponseStatus.Exception, answers[2].Status);
            Assert.Equal(WebExceptionStatus.Timeout, ((WebException)answers[2].Exception).Status);
        }

        [Fact]
        public void CancellingARequestCallsOnlyItsCancelAction()
        {
            server.Answer = Hold;
            IHandle held = Send(client.CreateRequest("held", RequestMethod.Get), "held");
            StepUntil(() => server.Received.Length == 1);

            // The first cancel succeeds and a second returns false. The next assertion shows that
            // only the cancel action ran, never the response action.
            Assert.True(held.Cancel());
            Assert.False(held.Cancel());
            server.Answer = (context) => LocalServer.Reply(context, 200, "");
            // Cancelling one request leaves the client working for later ones.
            Send(client.CreateRequest("next", RequestMethod.Get), "next");
            StepUntil(() => happened.Contains("next OK"));

            Assert.Equal(new[] { "held cancelled", "next OK" }, happened);
        }

        [Fact]
        public void ShutdownCancelsEveryRunningRequest()
        {
            server.Answer = Hold;
            Send(client.CreateRequest("a", RequestMethod.Get), "a");
            Send(client.CreateRequest("b", RequestMethod.Get), "b");
            StepUntil(() => server.Received.Length == 2);

            // Loading the next scene with a notification-only initialiser cancels both held
            // requests, in the order they were sent.
            StartScene<NotificationOnlyInitialiser>("Next");

            Assert.Equal(new[] { "a cancelled", "b cancelled" }, happened);
        }

        [Fact]
        public void OnlyPersistedClientsSurviveDeactivation()
        {
            server.Answer = Hold;
            // The false argument makes a non-persisted client. It is cancelled when the scene
            // changes, and the default client is left as the only managed IClient.
            IClient passing = restManager.CreateClient(server.Url, SubSystem.RestSharp, false);
            Send(passing.CreateRequest("passing", RequestMethod.Get), "passing");
            Send(client.CreateRequest("kept", RequestMethod.Get), "kept");
            StepUntil(() => server.Received.Length == 2);

            StartScene<ObservedGameInitialiser>("Next");

            Assert.Equal(new[] { "passing cancelled" }, happened);
            Assert.Equal(new[] { client }, restManager.GetManagedObjects<IClient>().ToArray());
        }

        [Fact]
        public void QueuedRequestsAreSentOneAtATimeInOrder()
        {
            server.Answer = (context) =>
            {
                // q0 gets no reply, so the queue stays blocked on it until it is cancelled.
                if (context.Request.Url.AbsolutePath != "/q0")
                    LocalServer.Reply(context, 200, "{\"Name\":\"item\"}");
            };
            client.AddResponseSerialiser(new ItemSerialiser());
            RequestQueue queue = restManager.CreateQueue();
            var sentBefore = new List<int>();
            var handles = new IHandle[4];
            for (int index = 0; index < 3; index++)
            {
                string name = "q" + index;
                handles[index] = queue.QueueRequest(client.CreateRequest(name, RequestMethod.Get), (response) =>
                {
                    happened.Add(name);
                    sentBefore.Add(server.Received.Length);
                }, () => happened.Add(name + " cancelled"));
            }
            handles[3] = queue.QueueRequest<Item>(client.CreateRequest("q3", RequestMethod.Get), (response) => happened.Add("q3 " + response.Data.Name), null);

            // q2 is cancelled while still queued, before anything is sent, so the server never
            // sees it.
            Assert.True(handles[2].Cancel());
            StepUntil(() => server.Received.Length == 1);
            // Cancelling the sent q0 releases the queue, so q1 is sent next and q3 after it.
            Assert.True(handles[0].Cancel());
            StepUntil(() => happened.Count == 4);

            Assert.Equal(new[] { "q2 cancelled", "q0 cancelled", "q1", "q3 item" }, happened);
            // Inside q1's callback the server has recorded two requests, q0 and q1, which shows q3
            // was not sent before q1 finished.
            Assert.Equal(new[] { 2 }, sentBefore);
            Assert.Equal(new[] { "/q0", "/q1", "/q3" }, server.Received.Select(line => line.Split(' ')[1]));
            Assert.False(handles[2].Cancel());
        }

        [Fact]
        public void SessionResponseOperationRunsItsActionsAndEndsItsTiming()
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // Console output is captured to count timing lines and is restored in the finally
            // block.
            Console.SetOut(log);
            try
            {
                server.Answer = (context) => LocalServer.Reply(context, context.Request.Url.AbsolutePath == "/missing" ? 404 : 200, "");
                var operation = new SessionResponseOperation();
                var message = new ItemMessage();
                var answers = new List<IResponse>();
                operation.responseAction += (sent, transport, response) => happened.Add("response " + transport.StatusCodeValue);
                operation.completeAction += (sent, transport) => happened.Add("complete");
                client.CreateRequest(RequestMethod.Get).Send((response) => answers.Add(response), null);
                client.CreateRequest("missing", RequestMethod.Get).Send((response) => answers.Add(response), null);
                StepUntil(() => answers.Count == 2);
                IResponse missing = answers.Single(response => response.StatusCodeValue == 404);

                operation.Begin(message);
                operation.OnResponse(message, answers.Single(response => response.StatusCodeValue == 200), message);
                operation.Begin(message);
                // No error handler is registered yet, so the error is reported as unhandled and
                // returns false.
                bool unhandled = operation.OnError(message, missing);
                // This handler accepts 404, so the same error passed to OnError afterwards counts
                // as handled.
                operation.errorHandler += (sent, transport) => transport.StatusCodeValue == 404;
                operation.Begin(message);

                Assert.True(operation.OnError(message, missing));
                Assert.False(unhandled);
                // Only the successful response runs the response and complete actions; the two
                // error paths add nothing to happened.
                Assert.Equal(new[] { "response 200", "complete" }, happened);
                // Each of the three Begin calls produces one timing line, whether it ends with a
                // response or an error.
                Assert.Equal(3, log.ToString().Split("SessionCommand(Tests.ItemMessage) took").Length - 1);
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
