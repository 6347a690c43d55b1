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
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using static Lanvivia.Networking.RestManager;

namespace Tests
{
    public class Item
    {
        public string Name { get; set; }
    }

    public class ItemMessage : ISessionMessage, ISessionMessageResponse
    {
    }

    /// <summary>
    /// A local HTTP server on a free port: it records each request and answers as the test says.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> received = new List<string>();
        public readonly string Url = "http://" + IPAddress.Loopback + ":" + FreePort() + "/";
        public Action<HttpListenerContext> Answer = (context) => Reply(context, 200, "{\"Name\":\"answer\"}");

        public LocalServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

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
            get { lock (received) return received.ToArray(); }
        }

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
                        received.Add(request.HttpMethod + " " + request.Url.AbsolutePath + " " + request.Headers["X-Test"] + " " + request.ContentType + " " + body);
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

    public class ItemSerialiser : JsonSerialiserCommon, IXmlSerialiser
    {
        public override string Serialise(object item)
        {
            return JsonConvert.SerializeObject(item);
        }

        public override TData Deserialise<TData>(string json)
        {
            return JsonConvert.DeserializeObject<TData>(json);
        }

        public override Lanvivia.Collections.Generic.List<string> ReponseContentTypeList
        {
            get { return new Lanvivia.Collections.Generic.List<string> { "text/x-item" }; }
        }
    }

    public class XmlItemSerialiser : ItemSerialiser
    {
        public override string Serialise(object item)
        {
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
        private readonly IClient client;
        private readonly List<string> happened = new List<string>();

        public RestTests()
        {
            restManager = StartScene<GameInitialiser>().RestManager;
            client = restManager.CreateClient(server.Url);
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        private IHandle Send(IRequest request, string name)
        {
            return request.Send((response) => happened.Add(name + " " + response.StatusCode), () => happened.Add(name + " cancelled"));
        }

        private void Hold(HttpListenerContext context)
        {
        }

        [Fact]
        public void RequestsReachTheServerAsBuilt()
        {
            IRequest get = client.CreateRequest("items/{id}", RequestMethod.Get);
            get.AddUrlSegmentParameter("id", "1");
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
            StepUntil(() => happened.Count == 5);

            Assert.Equal(new[]
            {
                "DELETE /items/3 delete  ",
                "GET /items/1   ",
                "POST /items  application/json {\"Name\":\"json\"}",
                "POST /items  application/xml <Name>xml</Name>",
                "PUT /items/2 put  ",
            }, server.Received.OrderBy(line => line, StringComparer.Ordinal));
            Assert.All(happened, line => Assert.Equal("sent OK", line));
        }

        [Fact]
        public void ResponsesGiveTheirContentHeadersAndTypedData()
        {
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
            server.Answer = Hold;
            client.Timeout = 0.1f;
            client.CreateRequest(RequestMethod.Get).Send((response) => answers[2] = response, null);
            StepUntil(() => answers[2] != null);

            Assert.Equal(ResponseStatus.Completed, answers[0].Status);
            Assert.Equal(HttpStatusCode.NotFound, answers[0].StatusCode);
            Assert.Equal(ResponseStatus.Exception, answers[1].Status);
            Assert.NotNull(answers[1].Exception);
            Assert.NotNull(answers[1].Error.Message);
            Assert.Throws<InvalidOperationException>(() => answers[1].StatusCode);
            Assert.Equal(ResponseStatus.Exception, answers[2].Status);
            Assert.Equal(WebExceptionStatus.Timeout, ((WebException)answers[2].Exception).Status);
        }
    }
}
