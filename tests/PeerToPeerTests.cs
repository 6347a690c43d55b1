/*
 * Checks that a peer-to-peer manager over UNet creates, joins and stops matches, serialises
 * messages with interface-typed and abstract-typed fields, and routes them between a host, a
 * server and clients. PeerToPeerSession starts the game scene for each test and drives the far
 * machines through Host: Host.Step advances frames, and a RemotePeer plays a far server or client.
 * Messages the manager sends are read back off a RemotePeer with Read, which decodes envelopes
 * with the wire handler. Messages delivered to the local machine are caught by Listen and returned
 * by Heard. Tests first start or join a match, then connect clients, then listen and send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Lanvivia;
using Lanvivia.Hierarchy;
using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Networking.PeerToPeer.Client;
using Lanvivia.Networking.PeerToPeer.Matchmaking;
using Lanvivia.Networking.PeerToPeer.Unet;
using Lanvivia.NotificationManagement;
using Lanvivia.Timing;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Combines both serialisation interfaces so that an array declared as this interface can hold
    /// mixed concrete types; the host test writes a square and a circle and expects each back as
    /// its own type.
    /// </summary>
    public interface ITestShape : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
    }

    public class TestSquare : ITestShape
    {
        public readonly int side;

        public TestSquare(int side)
        {
            this.side = side;
        }

        /// <summary>
        /// Reads side in the same order Serialise writes it; if one of the pair changes, both must
        /// change together, or later fields are read out of step.
        /// </summary>
        protected TestSquare(IPeerToPeerDeserialiser deserialiser)
        {
            deserialiser.Deserialise(out side);
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(side);
        }
    }

    public class TestCircle : ITestShape
    {
        public readonly string label;

        public TestCircle(string label)
        {
            this.label = label;
        }

        protected TestCircle(IPeerToPeerDeserialiser deserialiser)
        {
            deserialiser.Deserialise(out label);
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(label);
        }
    }

    /// <summary>
    /// Abstract base with no deserialiser constructor of its own. The abstract-class test writes a
    /// TestRook declared as TestPiece and expects a TestRook back, so the concrete type has to
    /// travel in the stream.
    /// </summary>
    public abstract class TestPiece : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        public abstract void Serialise(IPeerToPeerSerialiser serialiser);
    }

    public class TestRook : TestPiece
    {
        public readonly int file;

        public TestRook(int file)
        {
            this.file = file;
        }

        protected TestRook(IPeerToPeerDeserialiser deserialiser)
        {
            deserialiser.Deserialise(out file);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(file);
        }
    }

    /// <summary>
    /// A message carrying a text and any number of shapes. With no shapes given, the params array
    /// is empty rather than null.
    /// </summary>
    public class TestChatMessage : BasePeerToPeerMessage
    {
        public readonly string text;
        public readonly ITestShape[] shapes;

        public TestChatMessage(string text, params ITestShape[] shapes)
        {
            this.text = text;
            this.shapes = shapes;
        }

        /// <summary>
        /// Reads text and then the shapes array, matching the order Serialise writes them.
        /// </summary>
        protected TestChatMessage(IPeerToPeerDeserialiser deserialiser)
        {
            deserialiser.Deserialise(out text);
            deserialiser.DeserialiseInterface(out shapes);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(text);
            serialiser.SerialiseInterface(shapes);
        }
    }

    /// <summary>
    /// A session from the start, with the far machines played through Host.
    /// </summary>
    public abstract class PeerToPeerSession : HostTest
    {
        /// <summary>
        /// The game initialiser started for this test; it gives access to the manager under test
        /// and to the notification manager.
        /// </summary>
        protected readonly GameInitialiser initialiser;
        /// <summary>
        /// Builds envelopes for messages that the far peers send, and decodes the envelopes they
        /// receive, so the tests can act as the other end of the wire.
        /// </summary>
        protected readonly UnetMessageHandler wire;
        /// <summary>
        /// Every notification caught by Listen, of all types, in arrival order; Heard filters it by
        /// type.
        /// </summary>
        private readonly List<INotification> heard = new List<INotification>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts its own scene and begins
        /// with no match or connection.
        /// </summary>
        protected PeerToPeerSession()
        {
            initialiser = StartScene<GameInitialiser>();
            Host.Step();
            wire = UnetMessageHandler.Create(initialiser);
        }

        protected PeerToPeerManager manager
        {
            get { return initialiser.PeerToPeerManager; }
        }

        /// <summary>
        /// Looked up on each use rather than stored, because a test can stop or destroy the
        /// UnetManager; the shutdown test keeps its own reference so that it can watch one instance
        /// disappear.
        /// </summary>
        protected static UnetManager unetManager
        {
            get { return LanviviaRoot.Instance.GetComponentInChildren<UnetManager>(); }
        }

        /// <summary>
        /// Only notifications raised after this call are recorded, so it must come before the sends
        /// being checked.
        /// </summary>
        protected void Listen<TNotification>() where TNotification : INotification
        {
            initialiser.NotificationManager.Listen<TNotification>(this.initialiser, notification => heard.Add(notification));
        }

        protected List<TNotification> Heard<TNotification>()
        {
            return heard.OfType<TNotification>().ToList();
        }

        /// <summary>
        /// Wraps the result in a DefaultAsynchronousOperation and steps frames until a response
        /// arrives or the failure action fires. On failure the result is default(TResponse), which
        /// is null for the response classes used here, so a caller that reads .match from it would
        /// throw. The stop test compares against null, so this suits reference-type responses.
        /// </summary>
        protected static TResponse Await<TResponse>(Action<IAsynchronousOperation<TResponse>> begin)
        {
            TResponse response = default(TResponse);
            bool failed = false;
            var callbacks = new DefaultAsynchronousOperation<TResponse>(result => response = result);
            callbacks.failedAction += error => failed = true;
            begin(callbacks);
            StepUntil(() => response != null || failed);
            return response;
        }

        /// <summary>
        /// Creates a four-player match named "Game" and ends its creation. It then steps until the
        /// host's own connection 0 is ready, and runs one more frame before returning.
        /// </summary>
        protected IPeerToPeerMatch StartHostMatch()
        {
            IPeerToPeerMatch match = Await<CreateMatchResponse>(callbacks => manager.BeginCreatingMatch(new CreateMatchRequest("Game", 4), callbacks)).match;
            manager.EndCreatingMatch(match);
            StepUntil(() => NetworkServer.connections[0].isReady);
            Host.Step();
            return match;
        }

        /// <summary>
        /// Registers a far match with room for 2 and finds it by name. Single() fails unless
        /// exactly one match is returned. After joining, Host accepts the local client as
        /// connection 1, which the tests then see as clientConnectionId.
        /// </summary>
        protected IPeerToPeerMatch JoinRemoteMatch(out Host.RemotePeer server, string matchName = "Remote game")
        {
            Host.AddRemoteMatch(matchName, 2);
            IPeerToPeerExistingMatch found = Await<FindMatchReponse>(callbacks => manager.BeginFindingMatch(new FindMatchRequest(matchName), callbacks)).matches.Single();
            IPeerToPeerMatch match = Await<JoinMatchResponse>(callbacks => manager.BeginJoiningMatch(new JoinMatchRequest(found), callbacks)).match;
            manager.EndJoiningMatch(match);
            server = Host.AcceptAsRemoteServer(1);
            return match;
        }

        /// <summary>
        /// The Ready message makes the server treat the peer as ready. The time-sync test shows the
        /// server sends its time only after Ready. In the routing test, the first peer connected is
        /// 1 and the second is 2.
        /// </summary>
        protected Host.RemotePeer ConnectReadyRemoteClient()
        {
            Host.RemotePeer client = Host.ConnectRemoteClient();
            client.Send(MsgType.Ready, new MessageBase());
            return client;
        }

        /// <summary>
        /// from is the sender id written into the envelope. to is used only for SingleClient; for
        /// the other recipient kinds the envelope names no target. channelId selects the socket
        /// channel and defaults to 0.
        /// </summary>
        protected void Send(Host.RemotePeer peer, IPeerToPeerMessage message, int from, UnetMessage.Recipients recipients, int to = 0, int channelId = 0)
        {
            UnetMessage unetMessage = recipients == UnetMessage.Recipients.SingleClient
                ? wire.CreateUnetMessage(message, new UnetConnectionId(from), new UnetConnectionId(to))
                : wire.CreateUnetMessage(message, new UnetConnectionId(from), recipients);
            peer.Send(unetMessage.messageId, unetMessage, channelId);
        }

        /// <summary>
        /// Keeps only message types above MsgType.Highest, which are the ones beyond UNet's
        /// built-in types. It decodes each into its envelope and peer message and keeps those of
        /// type TMessage. The whole received history is read on every call, so earlier messages
        /// come back again.
        /// </summary>
        protected List<(UnetMessage envelope, TMessage message)> Read<TMessage>(Host.RemotePeer peer)
        {
            return peer.Received.Where(received => received.msgType > MsgType.Highest)
                .Select(received => UnetMessage.CreateMessage(received))
                .Select(envelope => (envelope, wire.GetPeerToPeerMessage(envelope)))
                .Where(pair => pair.Item2 is TMessage)
                .Select(pair => (pair.envelope, (TMessage)pair.Item2)).ToList();
        }
    }

    public class PeerToPeerTests : PeerToPeerSession
    {
        /// <summary>
        /// Before any match exists, the role queries throw InvalidOperationException rather than
        /// returning false. After hosting, one machine is both server and client, and both of its
        /// connection ids are serverId.
        /// </summary>
        [Fact]
        public void CreatingAMatchStartsAHostThatAnswersBothRolesUntilTheMatchStops()
        {
            Assert.False(manager.hasConnection);
            Assert.Throws<InvalidOperationException>(() => manager.isServerMachine);
            Assert.Throws<InvalidOperationException>(() => manager.isClientMachine);

            IPeerToPeerMatch match = StartHostMatch();

            Assert.True(NetworkServer.active);
            Assert.True(unetManager.client.isConnected);
            Assert.Equal(GameSpawnController.MachinePrefabName, unetManager.playerPrefab.name);
            Assert.True(manager.hasConnection && manager.isServerMachine && manager.isClientMachine);
            Assert.Equal(UnetConnectionId.serverId, manager.serverConnectionId);
            Assert.Equal(UnetConnectionId.serverId, manager.clientConnectionId);
            Assert.True(manager.IsLocalConnectionId(UnetConnectionId.serverId));
            Assert.False(manager.IsLocalConnectionId(new UnetConnectionId(1)));
            // "Ga" is only part of the name "Game", yet the test expects this match to be listed,
            // with the host counted as its only player.
            IPeerToPeerExistingMatch listed = Await<FindMatchReponse>(callbacks => manager.BeginFindingMatch(new FindMatchRequest("Ga"), callbacks)).matches.Single();
            Assert.Equal("Game", listed.name);
            Assert.Equal(match.matchId, listed.matchId);
            Assert.Equal(1u, listed.numPlayers);
            Assert.Equal(4u, listed.maxPlayers);

            DestroyMatchResponse stopped = Await<DestroyMatchResponse>(callbacks => manager.StopMatch(match, callbacks));

            Assert.Same(match, stopped.match);
            Assert.False(NetworkServer.active);
            Assert.Null(unetManager.client);
            Assert.False(manager.hasConnection);
            // After the match stops, even an empty search text finds no matches.
            Assert.Empty(Await<FindMatchReponse>(callbacks => manager.BeginFindingMatch(new FindMatchRequest(""), callbacks)).matches);
        }

        /// <summary>
        /// Four values are written and read back in the same order. The rook is declared as
        /// TestPiece and returns as TestRook with file 3. The array returns holding one rook with
        /// file 5. Only 2 of the 3 bytes are written, so 9 and 8 come back without the 7. Reading
        /// 11 last shows that the byte count keeps the later values aligned.
        /// </summary>
        [Fact]
        public void ValuesDeclaredAsAnAbstractClassOrAsRawBytesReadBackInTurn()
        {
            var serialiser = new UnetSerialiser();
            serialiser.SerialiseObjectOfType(typeof(TestPiece), new TestRook(3));
            serialiser.SerialiseObjectOfType(typeof(TestPiece[]), new TestPiece[] { new TestRook(5) });
            serialiser.SerialiseSpecifiedNumberOfBytes(new byte[] { 9, 8, 7 }, 2);
            serialiser.Serialise(11);

            var deserialiser = new UnetDeserialiser(serialiser.GetBytes());

            Assert.Equal(3, Assert.IsType<TestRook>(deserialiser.DeserialiseObjectOfType(typeof(TestPiece))).file);
            Assert.Equal(5, Assert.IsType<TestRook>(Assert.Single((TestPiece[])deserialiser.DeserialiseObjectOfType(typeof(TestPiece[])))).file);
            Assert.Equal(new byte[] { 9, 8 }, deserialiser.DeserialiseSpecifiedNumberOfBytes(2));
            Assert.Equal(11, deserialiser.Deserialise<int>());
        }

        [Fact]
        public void JoiningAMatchStartsAClientOfTheRemoteServer()
        {
            Host.RemotePeer server;
            IPeerToPeerMatch match = JoinRemoteMatch(out server);

            Assert.True(manager.isClientMachine);
            Assert.False(manager.isServerMachine);
            Assert.Equal(new UnetConnectionId(1), manager.clientConnectionId);
            Assert.True(manager.IsLocalConnectionId(new UnetConnectionId(1)));
            Assert.False(manager.IsLocalConnectionId(UnetConnectionId.serverId));
            // The far server receives exactly one message, Ready, so joining sends nothing else
            // before it.
            Assert.Equal(MsgType.Ready, Assert.Single(server.Received).msgType);

            Await<DestroyMatchResponse>(callbacks => manager.StopMatch(match, callbacks));

            Assert.False(manager.hasConnection);
            Assert.False(server.connection.isConnected);
        }

        [Fact]
        public void TheHostsMessagesReachEachPeerOnceWithTheirFields()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            Listen<TestChatMessage>();

            // On the host, a message sent to the server only is delivered locally at once; Heard
            // contains it without a Host.Step.
            manager.SendToServerOnly(new TestChatMessage("to server"), PeerToPeerSocket.ReliableOrdered);
            Assert.Equal("to server", Assert.Single(Heard<TestChatMessage>()).text);

            manager.SendToAllClients(new TestChatMessage("to all", new TestSquare(3), new TestCircle("c")), PeerToPeerSocket.Reliable);
            // A message sent to all clients is not yet heard locally; the host's own copy appears
            // only after the next Host.Step.
            Assert.Single(Heard<TestChatMessage>());
            Host.Step();
            TestChatMessage local = Heard<TestChatMessage>().Last();
            Assert.Equal("to all", local.text);
            Assert.Equal(3, Assert.IsType<TestSquare>(local.shapes[0]).side);
            Assert.Equal("c", Assert.IsType<TestCircle>(local.shapes[1]).label);
            var (envelope, remoteCopy) = Read<TestChatMessage>(remote).Single();
            Assert.Equal(UnetMessage.Recipients.AllClients, envelope.recipients);
            Assert.Equal(UnetConnectionId.serverId, envelope.fromConnectionId);
            Assert.Equal("to all", remoteCopy.text);

            manager.SendToAllClients(new TestChatMessage("unreliable"), PeerToPeerSocket.Unreliable);
            manager.SendToSingleClient(new TestChatMessage("to one"), new UnetConnectionId(1), PeerToPeerSocket.Reliable);
            Host.Step(2);
            // The unreliable message also reaches the local listener. The message addressed to
            // connection 1 does not, and "to server" was never sent to the remote client.
            Assert.Equal(new[] { "to server", "to all", "unreliable" }, Heard<TestChatMessage>().Select(message => message.text));
            // The remote client received four messages. The first is the time sync sent when it
            // became ready. Reliable and ReliableOrdered use channel 0 and Unreliable uses channel
            // 1, which gives 0, 0, 1, 0.
            Assert.Equal(new[] { 0, 0, 1, 0 }, remote.Received.Where(received => received.msgType > MsgType.Highest).Select(received => received.channelId));
            Assert.Equal(new[] { "to all", "unreliable", "to one" }, Read<TestChatMessage>(remote).Select(pair => pair.message.text));
            Assert.Equal(new UnetConnectionId(1), Read<TestChatMessage>(remote).Last().envelope.toConnectionId);
        }

        [Fact]
        public void TheServerRoutesARemoteClientsMessagesByTheirRecipients()
        {
            StartHostMatch();
            Host.RemotePeer first = ConnectReadyRemoteClient();
            Host.RemotePeer second = ConnectReadyRemoteClient();
            Listen<TestChatMessage>();

            // A ServerOnly message from connection 1 is heard on the host at once, without
            // stepping.
            Send(first, new TestChatMessage("server"), 1, UnetMessage.Recipients.ServerOnly);
            Assert.Equal("server", Assert.Single(Heard<TestChatMessage>()).text);

            Send(first, new TestChatMessage("all"), 1, UnetMessage.Recipients.AllClients);
            Send(first, new TestChatMessage("second"), 1, UnetMessage.Recipients.SingleClient, 2);
            Send(first, new TestChatMessage("host"), 1, UnetMessage.Recipients.SingleClient, 0);
            Host.Step(2);

            // The SingleClient message to 0 reaches the host's local side, while the message to 2
            // does not, so 0 addresses the host.
            Assert.Equal(new[] { "server", "all", "host" }, Heard<TestChatMessage>().Select(message => message.text));
            // The AllClients message comes back to its own sender as well, so connection 1 gets
            // "all".
            Assert.Equal(new[] { "all" }, Read<TestChatMessage>(first).Select(pair => pair.message.text));
            Assert.Equal(new[] { "all", "second" }, Read<TestChatMessage>(second).Select(pair => pair.message.text));
            // A forwarded message keeps the original sender's id, 1, rather than the server's.
            Assert.Equal(new UnetConnectionId(1), Read<TestChatMessage>(second).Last().envelope.fromConnectionId);
        }

        [Fact]
        public void AClientSendsThroughTheServerAndTakesOnlyWhatIsForIt()
        {
            Host.RemotePeer server;
            JoinRemoteMatch(out server);
            Listen<TestChatMessage>();

            manager.SendToServerOnly(new TestChatMessage("up"), PeerToPeerSocket.Reliable);
            manager.SendToAllClients(new TestChatMessage("around"), PeerToPeerSocket.ReliableOrdered);
            manager.SendToSingleClient(new TestChatMessage("across"), new UnetConnectionId(2), PeerToPeerSocket.Unreliable);
            // The client passes all three messages to the server unchanged, each marked as from
            // connection 1. None is heard locally, not even the one sent to all clients.
            var sent = Read<TestChatMessage>(server);
            Assert.Equal(new[] { "up", "around", "across" }, sent.Select(pair => pair.message.text));
            Assert.Equal(new[] { UnetMessage.Recipients.ServerOnly, UnetMessage.Recipients.AllClients, UnetMessage.Recipients.SingleClient }, sent.Select(pair => pair.envelope.recipients));
            Assert.All(sent, pair => Assert.Equal(new UnetConnectionId(1), pair.envelope.fromConnectionId));
            Assert.Equal(new UnetConnectionId(2), sent[2].envelope.toConnectionId);
            // As on the host, Reliable and ReliableOrdered go on channel 0 and Unreliable on
            // channel 1.
            Assert.Equal(new[] { 0, 0, 1 }, server.Received.Where(received => received.msgType > MsgType.Highest).Select(received => received.channelId));
            Assert.Empty(Heard<TestChatMessage>());

            Send(server, new TestChatMessage("mine"), 0, UnetMessage.Recipients.SingleClient, 1);
            // This message is addressed to connection 2 and arrives on channel 1; the client drops
            // it without raising an error.
            Send(server, new TestChatMessage("not mine"), 0, UnetMessage.Recipients.SingleClient, 2, 1);
            Send(server, new TestChatMessage("everyone"), 0, UnetMessage.Recipients.AllClients);

            // Messages that arrive from the server are heard without a Host.Step.
            Assert.Equal(new[] { "mine", "everyone" }, Heard<TestChatMessage>().Select(message => message.text));
        }

        [Fact]
        public void AClientNamesTheTargetOfAReliableMessageMeantForAnother()
        {
            Host.RemotePeer server;
            JoinRemoteMatch(out server);

            // The same stray message sent on channel 0 makes the client throw, and the error names
            // the intended target. The previous test shows the channel 1 copy is dropped quietly.
            var error = Assert.Throws<InvalidOperationException>(() => Send(server, new TestChatMessage("stray"), 0, UnetMessage.Recipients.SingleClient, 2));

            Assert.EndsWith("connectionId=2", error.Message);
        }

        [Fact]
        public void TheSynchronisedClockFollowsTheServers()
        {
            Host.RemotePeer server;
            JoinRemoteMatch(out server);
            TimeSpan ahead = TimeSpan.FromHours(1);

            // The server's time is set one hour ahead of the local monotonic clock. After ten
            // frames, the synchronised time should lead the local clock by that hour, within ±1
            // ms.
            Send(server, new TimeSyncMessage(MonotonicTime.now.Add(ahead)), 0, UnetMessage.Recipients.SingleClient, 1);
            Host.Step(10);

            Assert.InRange((manager.synchronisedNow.TimeSince(MonotonicTime.now) - ahead).TotalMilliseconds, -1, 1);
        }

        [Fact]
        public void TheServerSendsItsTimeToEachClientAsItBecomesReady()
        {
            StartHostMatch();
            Host.RemotePeer remote = Host.ConnectRemoteClient();
            // Connecting alone is not enough: five frames pass and no time sync is sent.
            Host.Step(5);
            Assert.Empty(Read<TimeSyncMessage>(remote));

            remote.Send(MsgType.Ready, new MessageBase());

            // Ready triggers exactly one time sync. It is addressed to connection 1 and carries
            // the server's current time, within ±1 ms.
            var (envelope, message) = Read<TimeSyncMessage>(remote).Single();
            Assert.Equal(new UnetConnectionId(1), envelope.toConnectionId);
            Assert.InRange(MonotonicTime.now.TimeSince(message.time).TotalMilliseconds, -1, 1);
        }

        [Fact]
        public void TheServerSendsAHeartbeatToAllClientsEveryTenSeconds()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            Listen<HeartbeatMessage>();

            // Nine steps of 1f bring no heartbeat. After 13 more, 22 in all, two heartbeats have
            // been sent, one at the tenth step and one at the twentieth. The local side hears each
            // heartbeat too.
            Host.Step(9, 1f);
            Assert.Empty(Read<HeartbeatMessage>(remote));

            Host.Step(13, 1f);

            Assert.Equal(2, Read<HeartbeatMessage>(remote).Count);
            Assert.Equal(2, Heard<HeartbeatMessage>().Count);
        }

        [Fact]
        public void RemoteClientsConnectingAndLeavingAreHeardOnTheServer()
        {
            StartHostMatch();
            Listen<ClientConnectedToServerNotification>();
            Listen<ClientDisconnectedFromServerNotification>();

            Host.RemotePeer remote = Host.ConnectRemoteClient();
            remote.Disconnect();

            // Seen from the server, the notification has isServer true and the remote connection
            // id 1, but carries no connection object.
            var connected = Assert.Single(Heard<ClientConnectedToServerNotification>());
            Assert.True(connected.isServer);
            Assert.Equal(new UnetConnectionId(1), connected.connectionId);
            Assert.Null(connected.connection);
            Assert.Equal(new UnetConnectionId(1), Assert.Single(Heard<ClientDisconnectedFromServerNotification>()).connectionId);
            // A remote client leaving does not change the host's roles.
            Assert.True(manager.isClientMachine && manager.isServerMachine);
        }

        [Fact]
        public void AClientHearsItsConnectionItsErrorsAndItsDisconnectionWhichEndsTheSession()
        {
            // The listeners are registered before joining, so the client's own connection
            // notification is caught.
            Listen<ClientConnectedToServerNotification>();
            Listen<ClientErrorNotification>();
            Listen<ClientDisconnectedFromServerNotification>();
            Host.RemotePeer server;
            JoinRemoteMatch(out server);

            server.Error(6);
            server.Disconnect();

            // On the client, isServer is false and the connection object is present, with the id
            // the server accepted.
            var connected = Assert.Single(Heard<ClientConnectedToServerNotification>());
            Assert.False(connected.isServer);
            Assert.Equal(new UnetConnectionId(1), connected.connection.connectionId);
            var error = Assert.Single(Heard<ClientErrorNotification>());
            // The error code from the far server reaches the notification unchanged.
            Assert.Equal(6, error.errorCode);
            Assert.Equal(new UnetConnectionId(1), Assert.Single(Heard<ClientDisconnectedFromServerNotification>()).connectionId);
            // The server's disconnect ends the session on the client: the client has no connection
            // and its UNet client is cleared.
            Assert.False(manager.hasConnection);
            Assert.Null(unetManager.client);
        }

        [Fact]
        public void TheNetworkHudShowsOnceEnabledAndItsButtonsStartAndStop()
        {
            UnetManagerHud hud = unetManager.GetComponent<UnetManagerHud>();
            Host.Step();
            // The HUD draws nothing until EnableNetworkHud is called.
            Assert.Empty(Host.GuiControls);
            manager.EnableNetworkHud(true);
            // At scale 2, the buttons are rows 40 high starting at y 120. A click at y 130 hits
            // the first row, y 170 the second and y 210 the third.
            hud.scale = 2f;

            // The click is given before the HUD first draws; the step that draws Host and Client
            // also registers the click on Host.
            Host.Click(new Vector2(30f, 130f));
            Host.Step();

            var controls = Host.GuiControls;
            Assert.Equal(new[] { "Host", "Client" }, controls.Select(control => control.text));
            Assert.Equal(new Rect(20f, 120f, 400f, 40f), controls[0].position);
            Assert.Equal(new Rect(20f, 160f, 400f, 40f), controls[1].position);
            Host.Step();
            Assert.True(manager.isServerMachine && manager.isClientMachine);
            Assert.Equal(new[] { "Server: active", "Client: connected", "Stop" }, Host.GuiControls.Select(control => control.text));
            // Once hosting, the third row is Stop.
            Host.Click(new Vector2(30f, 210f));
            Host.Step();
            Assert.False(NetworkServer.active);
            Assert.Null(unetManager.client);

            Host.Click(new Vector2(30f, 170f));
            Host.Step(2);
            // The Client button leaves the machine connecting until the far server accepts it.
            // Once accepted, it is a client only, with id 1.
            Assert.Equal(new[] { "Client: connecting", "Stop" }, Host.GuiControls.Select(control => control.text));
            Host.AcceptAsRemoteServer(1);
            Assert.False(manager.isServerMachine);
            Assert.Equal(new UnetConnectionId(1), manager.clientConnectionId);
        }

        [Fact]
        public void StoppingAClientFromTheNetworkHudLeavesNoConnectionForTheNextHost()
        {
            manager.EnableNetworkHud(true);
            unetManager.GetComponent<UnetManagerHud>().scale = 2f;
            Host.Click(new Vector2(30f, 170f));
            Host.Step();
            // The far server gives this client connection id 2.
            Host.AcceptAsRemoteServer(2);

            // The second row now holds Stop, so this click ends the client.
            Host.Click(new Vector2(30f, 170f));
            Host.Step();
            Assert.False(manager.hasConnection);
            Host.Click(new Vector2(30f, 130f));
            Host.Step(2);

            // The new host's id is serverId, so the old client id 2 does not carry over.
            Assert.Equal(UnetConnectionId.serverId, manager.clientConnectionId);
        }

        [Fact]
        public void ShuttingTheManagerDownStopsTheSessionAndDestroysTheUnetManager()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            UnetManager unet = unetManager;
            // Loading a second scene additively with a notification-only initialiser is what shuts
            // the manager down in this test.
            var second = AddStarterScene<NotificationOnlyInitialiser>("Second");

            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Second", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            // Unity's overloaded equality makes the stored reference compare equal to null once
            // the object is destroyed.
            StepUntil(() => unet == null);

            Assert.False(NetworkServer.active);
            Assert.False(remote.connection.isConnected);
            Assert.False(manager.hasConnection);
        }
    }
}
