/*
 * Exercises the peer-to-peer networking layer through xUnit tests built on PeerToPeerSession,
 * which supplies the host, manager, initialiser, wire and the Listen, Heard, Send and StepUntil
 * helpers. Each test starts or joins a match, steps the host, then checks local objects and the
 * raw engine messages a RemotePeer captured. The classes at the top are fixtures: a behaviour that
 * logs its sync-var events, messages and authority changes, a state with one synced field, and
 * proxy-bound controllers, objects and states that expose their message filter.
 * InterpolationSynchronisationMessage.compressMessage is static shared state, and the one test
 * that clears it restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvivia;
using Lanvivia.Hierarchy;
using Lanvivia.Maths;
using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Networking.PeerToPeer.Client;
using Lanvivia.Networking.PeerToPeer.Matchmaking;
using Lanvivia.Networking.PeerToPeer.Server;
using Lanvivia.Networking.PeerToPeer.Unet;
using Lanvivia.Pattern;
using Lanvivia.StateManagement;
using Lanvivia.Timing;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Game;
using PositionAndVelocity = Lanvivia.Tuple<UnityEngine.Vector3, UnityEngine.Vector3>;

namespace Tests
{
    /// <summary>
    /// A message carrying a peer-to-peer instance id, so receivers can check whether it targets
    /// them; the fixtures below filter it with IsMyMessage.
    /// </summary>
    public class TestObjectMessage : BasePeerToPeerMessageWithPeerToPeerId
    {
        /// <summary>
        /// Sending side: builds the message for the object whose id is given.
        /// </summary>
        public TestObjectMessage(IPeerToPeerInstanceId networkId) : base(networkId)
        {
        }

        /// <summary>
        /// Protected, so test code builds these messages only through the id constructor.
        /// </summary>
        protected TestObjectMessage(IPeerToPeerDeserialiser deserialiser) : base(deserialiser)
        {
        }
    }

    /// <summary>
    /// A machine behaviour that records its setup, sync-var events, messages and authority.
    /// </summary>
    public class TestNetBehaviour : BasePeerToPeerMachineBehaviour
    {
        /// <summary>
        /// Synced as a constant: the client test expects the server's value 3 to arrive with the
        /// initial spawn state.
        /// </summary>
        [PeerToPeerSyncConstant]
        public int team;
        /// <summary>
        /// Registered first in RegisterSyncVars; the payload tests expect it under mask value 1, so
        /// setting it to 7 yields the packed values 0, 1, 7.
        /// </summary>
        public readonly PeerToPeerSyncVar<int> score = new PeerToPeerSyncVar<int>("score");
        /// <summary>
        /// Registered second; the tests expect a change to it alone to go out under mask value 2,
        /// followed by the string.
        /// </summary>
        public readonly PeerToPeerSyncVar<string> label = new PeerToPeerSyncVar<string>("label");
        /// <summary>
        /// Records sync-var events as text so tests can compare exact sequences such as "changed
        /// score 0&gt;5".
        /// </summary>
        public readonly List<string> log = new List<string>();
        /// <summary>
        /// Every authority change in order, including the initial false the tests expect at spawn.
        /// </summary>
        public readonly List<bool> authorityChanges = new List<bool>();
        /// <summary>
        /// Only messages that passed IsMyMessage, so each entry carries this object's id.
        /// </summary>
        public readonly List<TestObjectMessage> messages = new List<TestObjectMessage>();
        /// <summary>
        /// What Setup received, so tests can tell a host copy (client and server) from a
        /// client-only copy.
        /// </summary>
        public (IInitialiser initialiser, bool isClient, bool isServer) setup;

        /// <summary>
        /// Registers both vars, then subscribes loggers: score logs both any change and
        /// server-driven updates, while label logs only server-driven updates, so a label change
        /// shows as a single "updated label" entry.
        /// </summary>
        protected override void RegisterSyncVars(PeerToPeerSyncHandler handler)
        {
            score.Register(handler);
            label.Register(handler);
            score.onValueChanged += (from, to) => log.Add("changed score " + from + ">" + to);
            score.onClientValueUpdatedByServer += (from, to) => log.Add("updated score " + from + ">" + to);
            label.onClientValueUpdatedByServer += (from, to) => log.Add("updated label " + to);
        }

        public override void Setup(IInitialiser initialiser, bool isClient, bool isServer)
        {
            base.Setup(initialiser, isClient, isServer);
            // Stores the Initialiser property set by base.Setup rather than the parameter, so
            // comparing it with the session initialiser checks what the base kept.
            setup = (Initialiser, isClient, isServer);
            // Filters with IsMyMessage, so when two copies exist each records only the message
            // carrying its own id.
            Listen<TestObjectMessage>(this, messages.Add, IsMyMessage);
        }

        protected override void OnNetworkObjectReady()
        {
            base.OnNetworkObjectReady();
            // Marks the behaviour initialised once its network object is ready; the readiness test
            // expects isInitialised already true when MachineReadyNotification is heard.
            isInitialised = true;
        }

        protected override void OnChangeOfAuthority(bool hasAuthority)
        {
            base.OnChangeOfAuthority(hasAuthority);
            // Appends after the base call, so the list follows the order of authority changes.
            authorityChanges.Add(hasAuthority);
        }
    }

    /// <summary>
    /// A state with one field marked for state syncing, used as the payload of state-change
    /// messages.
    /// </summary>
    public class TestLevelState : BaseState
    {
        [StateSyncVar]
        public int level;

        public override IState Update()
        {
            // Returns null; the state test reads only level after Update.
            return null;
        }

        public override void RenderGui()
        {
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>
    /// State-change message carrying both the state id and the owning object's id, which the test's
    /// handler checks before applying it.
    /// </summary>
    public class TestStateMessage : BaseStateChangedMessageWithPeerToPeerId
    {
        public TestStateMessage(uint stateId, IPeerToPeerInstanceId ownerId) : base(stateId, ownerId)
        {
        }

        protected TestStateMessage(IPeerToPeerDeserialiser deserialiser) : base(deserialiser)
        {
        }
    }

    /// <summary>
    /// Minimal controller that reports itself initialised as soon as setup runs, used to show
    /// creation defers initialisation until the host steps.
    /// </summary>
    public class TestPeerController : BasePeerToPeerController
    {
        protected override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);
            isInitialised = true;
        }

        protected override void OnInitialisationComplete()
        {
        }
    }

    /// <summary>
    /// Controller bound to a TestNetBehaviour proxy; Mine exposes the protected IsMyMessage so its
    /// filter can be compared with the object's and the state's.
    /// </summary>
    public class TestProxyController : BasePeerToPeerControllerWithPeerToPeerProxy<TestNetBehaviour>
    {
        protected override void Setup(IInitialiser initialiser, TestNetBehaviour proxy)
        {
            base.Setup(initialiser, proxy);
            isInitialised = true;
        }

        protected override void OnInitialisationComplete()
        {
        }

        /// <summary>
        /// Public wrapper so the test can ask whether a message targets this controller's proxy.
        /// </summary>
        public bool Mine(TestObjectMessage message)
        {
            return IsMyMessage(message);
        }
    }

    /// <summary>
    /// Object counterpart bound to the same kind of proxy, exposing its filter through Mine.
    /// </summary>
    public class TestProxyObject : BasePeerToPeerObjectWithPeerToPeerProxy<TestNetBehaviour>
    {
        public bool Mine(TestObjectMessage message)
        {
            return IsMyMessage(message);
        }
    }

    /// <summary>
    /// State counterpart; the constructor passes initialiser and proxy straight to the base.
    /// </summary>
    public class TestProxyState : BasePeerToPeerStateWithPeerToPeerProxy<TestNetBehaviour>
    {
        public TestProxyState(IInitialiser initialiser, TestNetBehaviour proxy) : base(initialiser, proxy)
        {
        }

        public override IState Update()
        {
            return null;
        }

        public override void RenderGui()
        {
        }

        public bool Mine(TestObjectMessage message)
        {
            return IsMyMessage(message);
        }
    }

    public class PeerToPeerObjectTests : PeerToPeerSession
    {
        /// <summary>
        /// Loads a prefab by name from Unity's Resources folders; Unity returns null when none
        /// matches.
        /// </summary>
        private static GameObject Prefab(string name)
        {
            return Resources.Load<GameObject>(name);
        }

        /// <summary>
        /// The far server's copy of an object, kept inactive so it never starts here.
        /// </summary>
        private static GameObject ServerCopy(string name)
        {
            GameObject copy = UnityEngine.Object.Instantiate(Prefab(name));
            copy.SetActive(false);
            return copy;
        }

        /// <summary>
        /// Wraps a raw UNET net id in the peer-to-peer id type; the tests expect Id(5) to equal the
        /// id of the object spawned with net id 5.
        /// </summary>
        private static IPeerToPeerInstanceId Id(uint netId)
        {
            return new UnetInstanceId(new NetworkInstanceId(netId));
        }

        /// <summary>
        /// Narrows what the remote peer captured to one UNET message type and decodes each, keeping
        /// arrival order so tests can index the first or last one.
        /// </summary>
        private static List<TMessage> Engine<TMessage>(Host.RemotePeer peer, short msgType) where TMessage : MessageBase, new()
        {
            return peer.Received.Where(message => message.msgType == msgType).Select(message => message.ReadMessage<TMessage>()).ToList();
        }

        /// <summary>
        /// Builds the library's own list type, which the interpolation message constructor takes.
        /// </summary>
        private static Lanvivia.Collections.Generic.List<T> Items<T>(params T[] items)
        {
            return new Lanvivia.Collections.Generic.List<T>(items);
        }

        /// <summary>
        /// Compares by distance rather than exact equality, since values pass through compression
        /// and interpolation.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual, float within)
        {
            Assert.True((expected - actual).magnitude <= within, "Expected " + expected + " but was " + actual);
        }

        /// <summary>
        /// Spawns a prefab on the host through a server request and returns the object from the
        /// newest spawn notification.
        /// </summary>
        private GameObject AskHostToSpawn(string prefabName, Vector3 position)
        {
            Listen<ServerSpawnGameObjectNotification>();
            // Counts notifications already heard first, so the wait ends on a new spawn rather
            // than an earlier one.
            int spawned = Heard<ServerSpawnGameObjectNotification>().Count;
            manager.SendToServerOnly(new ServerSpawnPrefabMessage(UnetConnectionId.serverId, position, Quaternion.identity, prefabName), PeerToPeerSocket.Reliable);
            StepUntil(() => Heard<ServerSpawnGameObjectNotification>().Count > spawned);
            return Heard<ServerSpawnGameObjectNotification>().Last().gameObject;
        }

        /// <summary>
        /// A remote client asks for one object and the host asks for a physics object with a
        /// starting velocity; both must spawn with the expected authority on every peer, then
        /// vanish on destroy.
        /// </summary>
        [Fact]
        public void ARequestedPrefabIsSpawnedWithTheAskersAuthorityOnEveryPeerUntilDestroyed()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            Listen<ServerSpawnGameObjectNotification>();

            // Sent from connection 1 to the server only, so the object belongs to the remote
            // client.
            Send(remote, new ServerSpawnPrefabMessage(new UnetConnectionId(1), new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f), "TestNetObject"), 1, UnetMessage.Recipients.ServerOnly);
            StepUntil(() => Heard<ServerSpawnGameObjectNotification>().Count == 1);
            // The host's own request uses the server id and adds an initial velocity for the
            // Rigidbody.
            manager.SendToServerOnly(new ServerSpawnPhysicsPrefabMessage(UnetConnectionId.serverId, Vector3.zero, Quaternion.identity, "TestNetObject", new Vector3(0f, 5f, 0f)), PeerToPeerSocket.Reliable);
            StepUntil(() => Heard<ServerSpawnGameObjectNotification>().Count == 2);

            GameObject asked = Heard<ServerSpawnGameObjectNotification>()[0].gameObject;
            GameObject physics = Heard<ServerSpawnGameObjectNotification>()[1].gameObject;
            Assert.Equal(new Vector3(1f, 2f, 3f), asked.transform.position);
            Assert.Equal(new UnetConnectionId(1), asked.GetComponent<PeerToPeerIdentity>().connectionId);
            // The host lacks authority over the remote's object but holds it over its own physics
            // object.
            Assert.False(asked.GetComponent<TestNetBehaviour>().hasAuthority);
            Assert.True(physics.GetComponent<TestNetBehaviour>().hasAuthority);
            Assert.Equal(new Vector3(0f, 5f, 0f), physics.GetComponent<Rigidbody>().velocity);
            // Host copies are set up as both client and server.
            Assert.Equal((initialiser as IInitialiser, true, true), asked.GetComponent<TestNetBehaviour>().setup);
            // Keeps spawns with this asset id; the remote's object must come first with authority,
            // then the host's without.
            var spawns = Engine<ObjectSpawnMessage>(remote, MsgType.ObjectSpawn).Where(spawn => spawn.assetId.i0 == 20).ToList();
            Assert.Equal(new[] { true, false }, spawns.Select(spawn => spawn.hasAuthority));
            Assert.Equal(new Vector3(1f, 2f, 3f), spawns[0].position);
            Assert.Equal(asked.GetComponent<NetworkIdentity>().netId, spawns[0].netId);

            manager.SendToServerOnly(new DestroySpawnedGameObjectMessage(asked), PeerToPeerSocket.Reliable);
            // The physics object is removed through the unspawn notification instead of a message,
            // covering the second route.
            initialiser.NotificationManager.Trigger(new ServerUnspawnGameObjectNotification(physics.GetComponent<TestNetBehaviour>().netId));
            Host.Step();

            // Unity's overloaded == reports destroyed objects as null.
            Assert.True(asked == null && physics == null);
            // Destroy messages to the remote must list the same net ids, in the same order, as the
            // spawns.
            Assert.Equal(spawns.Select(spawn => spawn.netId), Engine<ObjectDestroyMessage>(remote, MsgType.ObjectDestroy).Select(destroy => destroy.netId));
        }

        [Fact]
        public void AClientSpawnsTheServersObjectsFromItsRegisteredPrefabsAndUnspawnsThem()
        {
            Host.RemotePeer server;
            // Joins as a client with a fake server peer; the prefab is registered before the
            // server spawns anything from it.
            JoinRemoteMatch(out server);
            Listen<ClientHasSpawnedGameObjectNotification>();
            Listen<ClientHasUnspawnedGameObjectNotification>();
            manager.RegisterPrefabForSpawning(Prefab("TestNetObject"));
            GameObject copy = ServerCopy("TestNetObject");
            copy.transform.position = new Vector3(4f, 0f, 0f);

            // The fake server spawns net id 5 from the inactive copy; the client must build its
            // own instance from the registered prefab.
            server.SpawnObject(copy, 5, false);

            GameObject spawned = Assert.Single(Heard<ClientHasSpawnedGameObjectNotification>()).gameObject;
            // A distinct instance, placed where the server's copy was and set up as client only.
            Assert.NotSame(copy, spawned);
            Assert.Equal(new Vector3(4f, 0f, 0f), spawned.transform.position);
            Assert.Equal(Id(5), spawned.GetComponent<TestNetBehaviour>().netId);
            Assert.Equal((initialiser as IInitialiser, true, false), spawned.GetComponent<TestNetBehaviour>().setup);

            // Destroying net id 5 unspawns the client's instance, and the notification carries
            // that same object.
            server.Send(MsgType.ObjectDestroy, new ObjectDestroyMessage { netId = new NetworkInstanceId(5) });
            Host.Step();

            Assert.Same(spawned, Assert.Single(Heard<ClientHasUnspawnedGameObjectNotification>()).gameObject);
            Assert.True(spawned == null);
        }

        [Fact]
        public void TheGamesSpawnControllerMakesAndDestroysEachMachinesObject()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            // The game's spawn controller maps each player id to its machine object.
            GameSpawnController spawner = manager.AcquireSpawnController<GameSpawnController>();
            // Player controller 0 on the remote's connection, matching the AddPlayer message
            // below.
            var machineId = new UnetPlayerId(remote.connection, 0);

            remote.Send(MsgType.AddPlayer, new ShortMessage { value = 0 });

            // The machine is looked up right after the send, with no step; it must belong to
            // connection 1, and the remote is told it has authority.
            GameObject machine = spawner.GetMachineGameObject(machineId);
            Assert.Equal(new UnetConnectionId(1), machine.GetComponent<PeerToPeerIdentity>().connectionId);
            ObjectSpawnMessage spawn = Engine<ObjectSpawnMessage>(remote, MsgType.ObjectSpawn).Last();
            Assert.Equal(machine.GetComponent<NetworkIdentity>().netId, spawn.netId);
            Assert.True(spawn.hasAuthority);

            // Removing the player must destroy the machine, drop it from the spawner's lookup so
            // the same id throws, and send one destroy for the same net id.
            remote.Send(MsgType.RemovePlayer, new ShortMessage { value = 0 });
            Host.Step();

            Assert.True(machine == null);
            Assert.Throws<KeyNotFoundException>(() => spawner.GetMachineGameObject(machineId));
            Assert.Equal(spawn.netId, Engine<ObjectDestroyMessage>(remote, MsgType.ObjectDestroy).Single().netId);
        }

        [Fact]
        public void ASecondHostedMatchSpawnsEachMachineAsTheFirstDid()
        {
            IPeerToPeerMatch first = StartHostMatch();
            // Stops the first match and waits for the response before hosting again.
            Await<DestroyMatchResponse>(callbacks => manager.StopMatch(first, callbacks));
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();

            remote.Send(MsgType.AddPlayer, new ShortMessage { value = 0 });

            // Exactly one spawn must reach the remote after the restart, so nothing from the first
            // match is spawned again.
            Assert.Equal(1, Engine<ObjectSpawnMessage>(remote, MsgType.ObjectSpawn).Single().assetId.i0);
        }

        [Fact]
        public void AClientSpawnsTheRemoteHostsMachinesInEachMatchItJoins()
        {
            Host.RemotePeer server;
            IPeerToPeerMatch first = JoinRemoteMatch(out server);
            Listen<ClientHasSpawnedGameObjectNotification>();
            // The machine prefab is not registered here, so the client must spawn it on its own in
            // each joined match.
            server.SpawnObject(ServerCopy(GameSpawnController.MachinePrefabName), 3, false);
            Host.Step();
            // Waits for the stop before joining again under another match name.
            Await<DestroyMatchResponse>(callbacks => manager.StopMatch(first, callbacks));

            JoinRemoteMatch(out server, "Second game");
            server.SpawnObject(ServerCopy(GameSpawnController.MachinePrefabName), 3, false);

            // Both spawns, one per match, must carry a GameMachine component.
            Assert.All(Heard<ClientHasSpawnedGameObjectNotification>().Select(notification => notification.gameObject), spawned => Assert.NotNull(spawned.GetComponent<GameMachine>()));
            Assert.Equal(2, Heard<ClientHasSpawnedGameObjectNotification>().Count());
        }

        [Fact]
        public void SpawnedBehavioursHearOnlyTheirOwnMessagesSayWhenReadyAndHearAuthorityChanges()
        {
            Host.RemotePeer server;
            JoinRemoteMatch(out server);
            Listen<ChangeOfAuthorityNotification>();
            // Records, for each ready notification, whether the behaviour already counted as
            // initialised at that moment.
            var ready = new List<(BasePeerToPeerMachineBehaviour behaviour, bool initialised)>();
            initialiser.NotificationManager.Listen<MachineReadyNotification>(initialiser, notification => ready.Add((notification.machineBehaviour, notification.machineBehaviour.isInitialised)));
            manager.RegisterPrefabForSpawning(Prefab("TestNetObject"));
            server.SpawnObject(ServerCopy("TestNetObject"), 7, false);
            server.SpawnObject(ServerCopy("TestNetObject"), 8, false);
            // Gathered before stepping and ordered by the id's text, so with ids 7 and 8 index 0
            // is 7 and index 1 is 8.
            TestNetBehaviour[] behaviours = UnityEngine.Object.FindObjectsOfType<TestNetBehaviour>().OrderBy(behaviour => behaviour.netId.ToString()).ToArray();
            Host.Step();

            // One ready notification per behaviour, in that order, each already initialised.
            Assert.Equal(behaviours.Select(behaviour => (behaviour as BasePeerToPeerMachineBehaviour, true)), ready);
            // Sent to all clients, yet each behaviour must keep only the message with its own id.
            Send(server, new TestObjectMessage(Id(7)), 0, UnetMessage.Recipients.AllClients);
            Send(server, new TestObjectMessage(Id(8)), 0, UnetMessage.Recipients.AllClients);
            Assert.Equal(Id(7), Assert.Single(behaviours[0].messages).networkId);
            Assert.Equal(Id(8), Assert.Single(behaviours[1].messages).networkId);

            // Grants and then revokes authority over 7 only; 8 keeps its single initial false.
            server.Send(MsgType.ClientAuthority, new ClientAuthorityMessage { netId = new NetworkInstanceId(7), authority = true });
            server.Send(MsgType.ClientAuthority, new ClientAuthorityMessage { netId = new NetworkInstanceId(7), authority = false });

            Assert.Equal(new[] { false, true, false }, behaviours[0].authorityChanges);
            Assert.Equal(new[] { false }, behaviours[1].authorityChanges);
            // The notification manager must report the same three changes for id 7.
            Assert.Equal(new[] { false, true, false }, Heard<ChangeOfAuthorityNotification>().Where(notification => notification.IsIntendedFor(Id(7))).Select(notification => notification.hasAuthority));
        }

        [Fact]
        public void SyncVarsReachAClientInTheInitialStateAndChangedOnesInUpdates()
        {
            Host.RemotePeer server;
            JoinRemoteMatch(out server);
            Listen<ClientHasSpawnedGameObjectNotification>();
            manager.RegisterPrefabForSpawning(Prefab("TestNetObject"));
            GameObject copy = ServerCopy("TestNetObject");
            TestNetBehaviour source = copy.GetComponent<TestNetBehaviour>();
            // Set on the server copy before spawning so they travel in the initial state.
            source.team = 3;
            source.score.SetValue(5);

            server.SpawnObject(copy, 7, false);

            TestNetBehaviour mirror = Heard<ClientHasSpawnedGameObjectNotification>().Single().gameObject.GetComponent<TestNetBehaviour>();
            Assert.Equal(3, mirror.team);
            Assert.Equal(5, mirror.score.GetValue());
            Assert.Null(mirror.label.GetValue());
            // The initial state fires both score handlers with 0>5; label stays null and logs
            // nothing.
            Assert.Equal(new[] { "changed score 0>5", "updated score 0>5" }, mirror.log);
            mirror.log.Clear();

            // Only label changes; the client then logs the label alone, so the unchanged score is
            // not reported again.
            source.label.SetValue("x");
            server.UpdateObject(copy);

            Assert.Equal("x", mirror.label.GetValue());
            Assert.Equal(new[] { "updated label x" }, mirror.log);
        }

        [Fact]
        public void TheServerSendsOnlyTheChangedSyncVarsOfADirtyObjectUnderTheirMask()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            TestNetBehaviour behaviour = AskHostToSpawn("TestNetObject", Vector3.zero).GetComponent<TestNetBehaviour>();
            // Two steps with nothing changed must send no variable updates.
            Host.Step(2);
            Assert.Empty(Engine<UpdateVarsMessage>(remote, MsgType.UpdateVars));

            behaviour.label.SetValue("x");
            Host.Step(2);

            // Read in order: a leading 0, then mask 2 for label alone, then the string; score is
            // absent.
            var reader = new NetworkReader(Engine<UpdateVarsMessage>(remote, MsgType.UpdateVars).Single().payload);
            Assert.Equal(0u, reader.ReadPackedUInt32());
            Assert.Equal(2u, reader.ReadPackedUInt32());
            Assert.Equal("x", reader.ReadString());
        }

        [Fact]
        public void AStringSyncVarSetBackToNullLeavesLaterChangesGoingOut()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            TestNetBehaviour behaviour = AskHostToSpawn("TestNetObject", Vector3.zero).GetComponent<TestNetBehaviour>();
            // Sequence x, null, then score 7, with a step after each; all three changes must go
            // out, so the null value must not stop later updates.
            behaviour.label.SetValue("x");
            Host.Step();
            behaviour.label.SetValue(null);
            Host.Step();

            behaviour.score.SetValue(7);
            Host.Step();

            List<UpdateVarsMessage> updates = Engine<UpdateVarsMessage>(remote, MsgType.UpdateVars);
            Assert.Equal(3, updates.Count);
            var reader = new NetworkReader(updates.Last().payload);
            // The last update carries the leading 0, score's mask 1 and its value 7.
            Assert.Equal(new[] { 0u, 1u, 7u }, new[] { reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32() });
        }

        [Fact]
        public void ANetworkedObjectPlacedInASceneLoadedDuringAMatchIsSetUp()
        {
            StartHostMatch();
            // Registers a scene whose builder adds an initialiser and an unspawned TestNetObject,
            // as a placed scene object.
            Host.AddScene("Arena", () =>
            {
                new GameObject("Initialiser").AddComponent<GameInitialiser>();
                UnityEngine.Object.Instantiate(Prefab("TestNetObject"));
            });
            Lanvivia.SceneManager.IScene arena = null;

            // Loads additively so the match scene stays; the callback fills arena when loading
            // finishes.
            initialiser.SceneManager.LoadScene("Arena", UnityEngine.SceneManagement.LoadSceneMode.Additive, new DefaultAsynchronousOperation<Lanvivia.SceneManager.IScene>(scene => arena = scene));
            StepUntil(() => arena != null);
            // One more step after loading so the placed object can be set up.
            Host.Step();

            TestNetBehaviour placed = arena.RootGameObjectList.Select(root => root.GetComponent<TestNetBehaviour>()).Single(behaviour => behaviour != null);
            // Set up as both client and server, since this peer hosts.
            Assert.True(placed.setup.isClient && placed.setup.isServer);
        }

        [Fact]
        public void AStateMachinesChangeReachesEveryClientWithItsExtraDataAndOnlyItsOwnersMachine()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            // Creates the machine with TestLevelState and registers it for state-change messages
            // of that type.
            ClassStateMachine machine = ClassStateMachine.Create(new TestLevelState());
            machine.RegisterForPeerToPeerStateChangeMessages<TestLevelState>();
            // Applies only messages intended for owner Id(3), so the Id(9) change reaches the
            // network but not this machine.
            initialiser.NotificationManager.Listen<TestStateMessage>(initialiser, message =>
            {
                if (message.IsIntendedFor(Id(3), false))
                {
                    machine.HandleStateChangeMessage(message, new object[0]);
                }
            });

            // Two changes for different owners; only level 4 belongs to Id(3).
            machine.SendStateChangeMessage<TestStateMessage>(manager, new TestLevelState { level = 4 }, Id(3));
            machine.SendStateChangeMessage<TestStateMessage>(manager, new TestLevelState { level = 7 }, Id(9));
            Host.Step();
            // Update runs after handling, after which the current state must hold level 4.
            machine.Update();

            Assert.Equal(4, ((TestLevelState)machine.currentState).level);
            // The remote still receives both, in send order, and the first is flagged as carrying
            // extra data.
            Assert.Equal(new[] { Id(3), Id(9) }, Read<TestStateMessage>(remote).Select(pair => pair.message.networkId));
            Assert.True(Read<TestStateMessage>(remote)[0].message.hasExtraData);
        }

        [Fact]
        public void TheAuthoritySendsItsSpatialStateEveryInterval()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            PeerToPeerInterpolation moving = null;
            // Captures the spawned object and gives it a constant upward velocity before any sync
            // is sent.
            initialiser.NotificationManager.Listen<ServerSpawnGameObjectNotification>(initialiser, notification =>
            {
                moving = notification.gameObject.GetComponent<PeerToPeerInterpolation>();
                moving.velocityGetter += () => new Vector3(0f, 1f, 0f);
            });
            manager.SendToServerOnly(new ServerSpawnPrefabMessage(UnetConnectionId.serverId, new Vector3(1f, 0f, 0f), Quaternion.identity, "TestMovingObject"), PeerToPeerSocket.Reliable);
            StepUntil(() => moving != null);
            Host.Step();
            // A second, named position track fixed at (0,0,9), anchored at the manager's
            // synchronised time.
            var aimTime = new MonotonicInterpolationTime(manager.synchronisedNow);
            moving.RegisterPosition("aim", Interpolation<MonotonicInterpolationTime, Vector3>.Create<Vector3LinearInterpolator<MonotonicInterpolationTime>>(aimTime, new Vector3(0f, 0f, 9f)));

            // Moves the authority's own position; later messages must carry it with the velocity
            // from the getter.
            moving.currentPosition = new Vector3(2f, 0f, 0f);
            Host.Step(32);

            var sent = Read<InterpolationSynchronisationMessage>(remote).Select(pair => pair.message).ToList();
            // Over 32 steps between 4 and 6 syncs are expected, which bounds the send interval
            // without fixing it.
            Assert.InRange(sent.Count, 4, 6);
            PositionAndVelocity positionAndVelocity = sent.Last().positionVelocityPairs.Single();
            Assert.Equal(moving.netId, sent.Last().networkId);
            AssertNear(new Vector3(2f, 0f, 0f), positionAndVelocity.item1, 0.001f);
            AssertNear(new Vector3(0f, 1f, 0f), positionAndVelocity.item2, 0.001f);
            // Two positions: the registered aim first, then one expected at Vector3.one; rotation
            // stays identity.
            Assert.Equal(2, sent.Last().positions.Count());
            AssertNear(new Vector3(0f, 0f, 9f), sent.Last().positions.First(), 0.001f);
            AssertNear(Vector3.one, sent.Last().positions.Last(), 0.001f);
            Assert.InRange(Quaternion.Dot(Quaternion.identity, sent.Last().rotations.Single()), 0.999f, 1.001f);
        }

        [Fact]
        public void OtherPeersInterpolateTheAuthoritysStateAndWriteItBack()
        {
            Host.RemotePeer server;
            JoinRemoteMatch(out server);
            manager.RegisterPrefabForSpawning(Prefab("TestMovingObject"));
            Vector3 velocity = Vector3.zero;
            var moves = new List<Vector3>();
            PeerToPeerInterpolation moving = null;
            // Hooks velocity getter and setter to a local so the written-back velocity is visible,
            // and records every non-authoritative move.
            initialiser.NotificationManager.Listen<ClientHasSpawnedGameObjectNotification>(initialiser, notification =>
            {
                moving = notification.gameObject.GetComponent<PeerToPeerInterpolation>();
                moving.velocityGetter += () => velocity;
                moving.velocitySetter += value => velocity = value;
                moving.onNonAuthoritativePositionChanged += (from, to) => moves.Add(to);
            });
            server.SpawnObject(ServerCopy("TestMovingObject"), 9, false);
            Host.Step(2);

            var pair = new PositionAndVelocity(new Vector3(2f, 0f, 0f), new Vector3(1f, 0f, 0f));
            // A sync for net id 9 at the current synchronised time: no normals or extra positions,
            // one 90 degree turn about y, and one pair of position (2,0,0) moving at (1,0,0).
            Send(server, new InterpolationSynchronisationMessage(Id(9), manager.synchronisedNow, Items<Normal>(), Items(Quaternion.Euler(0f, 90f, 0f)), Items<Vector3>(), Items(pair)), 0, UnetMessage.Recipients.AllClients);
            Host.Step(16);

            // After 16 steps the position is expected near 2.25, ahead of the sent 2 along the
            // velocity, with the velocity written back unchanged, the rotation applied and the
            // last move equal to the current position.
            AssertNear(new Vector3(2.25f, 0f, 0f), moving.transform.position, 0.01f);
            AssertNear(new Vector3(1f, 0f, 0f), velocity, 0.001f);
            Assert.InRange(Quaternion.Dot(Quaternion.Euler(0f, 90f, 0f), moving.transform.rotation), 0.999f, 1.001f);
            Assert.Equal(moving.transform.position, moves.Last());
        }

        [Fact]
        public void EachCompressedTypeRoundTripsWithinItsPrecision()
        {
            // Serialises into a UnetSerialiser, then deserialises the bytes by the value's runtime
            // type.
            Func<IPeerToPeerSerialisation, object> roundTrip = compressed =>
            {
                var serialiser = new UnetSerialiser();
                compressed.Serialise(serialiser);
                return new UnetDeserialiser(serialiser.GetBytes()).DeserialiseObjectOfType(compressed.GetType());
            };
            // Unit vectors with mixed signs and a zero component.
            foreach (Vector3 vector in new[] { new Vector3(0.6f, -0.48f, 0.64f), new Vector3(-0.6f, 0f, -0.8f) })
            {
                var normal = Normal.FromNormalisedVector(vector);
                AssertNear(normal.vector, ((CompressedNormal)roundTrip(CompressedNormal.Create(normal))).Decompress().vector, 0.0005f);
            }
            foreach (Quaternion rotation in new[] { Quaternion.Euler(30f, -70f, 10f), Quaternion.Euler(0f, 200f, 0f) })
            {
                // Absolute dot product, since q and -q are the same rotation.
                Assert.InRange(Math.Abs(Quaternion.Dot(rotation, ((CompressedRotation)roundTrip(CompressedRotation.Create(rotation))).Decompress())), 0.999f, 1.001f);
            }
            // Large, fractional and tiny components checked to 0.001; the velocity case uses the
            // negated vector.
            var position = new Vector3(-1000.3f, 0.0007f, 512.25f);
            AssertNear(position, ((CompressedPosition)roundTrip(CompressedPosition.Create(position))).Decompress(), 0.001f);
            AssertNear(position * -1f, ((CompressedVelocity)roundTrip(CompressedVelocity.Create(position * -1f))).Decompress(), 0.001f);
            var pair = new PositionAndVelocity(position, new Vector3(0f, -3.5f, 0.1f));
            PositionAndVelocity decompressed = ((CompressedPositionAndVelocity)roundTrip(CompressedPositionAndVelocity.Create(pair))).Decompress();
            AssertNear(pair.item1, decompressed.item1, 0.001f);
            AssertNear(pair.item2, decompressed.item2, 0.001f);

            // With compression off the pair must come back exactly equal; the finally block
            // restores the static flag for other tests.
            InterpolationSynchronisationMessage.compressMessage = false;
            try
            {
                var message = new InterpolationSynchronisationMessage(Id(2), MonotonicTime.now, Items<Normal>(), Items<Quaternion>(), Items<Vector3>(), Items(pair));
                // Builds the UNET message through the session's wire and decodes it back.
                var copy = (InterpolationSynchronisationMessage)wire.GetPeerToPeerMessage(wire.CreateUnetMessage(message, UnetConnectionId.serverId, UnetMessage.Recipients.AllClients));
                Assert.Equal(pair, copy.positionVelocityPairs.Single());
            }
            finally
            {
                InterpolationSynchronisationMessage.compressMessage = true;
            }
        }

        [Fact]
        public void UnitComponentsOfNormalsAndRotationsSurviveCompression()
        {
            // Axis-aligned normals and 180 degree rotations, whose components are exactly 0 or 1,
            // the extremes compression must keep.
            var message = new InterpolationSynchronisationMessage(Id(2), MonotonicTime.now, Items(Normal.FromNormalisedVector(Vector3.up), Normal.FromNormalisedVector(Vector3.right)), Items(Quaternion.Euler(0f, 180f, 0f), Quaternion.Euler(180f, 0f, 0f)), Items<Vector3>(), Items<PositionAndVelocity>());

            var copy = (InterpolationSynchronisationMessage)wire.GetPeerToPeerMessage(wire.CreateUnetMessage(message, UnetConnectionId.serverId, UnetMessage.Recipients.AllClients));

            // Looser tolerances than the single-value round trip, with an absolute dot for
            // rotations.
            Assert.All(message.normals.Zip(copy.normals), pair => AssertNear(pair.First.vector, pair.Second.vector, 0.02f));
            Assert.All(message.rotations.Zip(copy.rotations), pair => Assert.InRange(Math.Abs(Quaternion.Dot(pair.First, pair.Second)), 0.99f, 1.001f));
        }

        [Fact]
        public void InterpolationFollowsItsPointsAndEasesOutTheJumpOfANewOne()
        {
            var start = new MonotonicInterpolationTime(MonotonicTime.now);
            // All times are offsets from one start, so points share a base.
            Func<double, MonotonicInterpolationTime> at = seconds => start.Add(TimeSpan.FromSeconds(seconds));
            var line = Interpolation<MonotonicInterpolationTime, Vector3>.Create<Vector3LinearInterpolator<MonotonicInterpolationTime>>(at(0), Vector3.zero);
            line.AddDataPoint(at(1), new Vector3(4f, 0f, 0f));
            // A quarter of the way from 0 to 4 gives 1; at 2 s, past the last point, the value
            // stays at 4.
            AssertNear(new Vector3(1f, 0f, 0f), line.CalculateInterpolatedData(at(0.25)), 1e-5f);
            AssertNear(new Vector3(4f, 0f, 0f), line.CalculateInterpolatedData(at(2)), 1e-5f);
            var turn = Interpolation<MonotonicInterpolationTime, Quaternion>.Create<QuaternionLinearInterpolator<MonotonicInterpolationTime>>(at(0), Quaternion.identity);
            turn.AddDataPoint(at(1), Quaternion.Euler(0f, 90f, 0f));
            // Half of a 90 degree turn is 45 degrees.
            Assert.InRange(Quaternion.Dot(Quaternion.Euler(0f, 45f, 0f), turn.CalculateInterpolatedData(at(0.5))), 0.9999f, 1.0001f);

            // Position plus velocity, with a one-second error-correction window.
            var moving = Interpolation<MonotonicInterpolationTime, PositionAndVelocity>.Create<Vector3VelocityLinearMonotonicTimeInterpolator>(at(0), new PositionAndVelocity(Vector3.zero, Vector3.right), new Vector3VelocityInterpolatorErrorCorrection(TimeSpan.FromSeconds(1)));
            // Before any new point the motion extrapolates: 0.5 s at speed 1 gives x 0.5.
            AssertNear(new Vector3(0.5f, 0f, 0f), moving.CalculateInterpolatedData(at(0.5)).item1, 1e-5f);
            // A new point at 0.5 s says x 1.5, one unit ahead of the 0.5 shown, and correction
            // restarts at that time.
            moving.AddDataPoint(at(0.5), new PositionAndVelocity(new Vector3(1.5f, 0f, 0f), Vector3.right));
            moving.ResetErrorCorrection(at(0.5));

            // Expected values match the new track (1.5 plus 1 per second) minus the jump fading
            // linearly over one second: at 1 s, 2.0 minus half of 1 gives 1.5; at 1.5 s the jump
            // is gone, giving 2.5; at 2 s, 3.0.
            AssertNear(new Vector3(1.5f, 0f, 0f), moving.CalculateInterpolatedData(at(1)).item1, 1e-4f);
            AssertNear(new Vector3(2.5f, 0f, 0f), moving.CalculateInterpolatedData(at(1.5)).item1, 1e-4f);
            AssertNear(new Vector3(3f, 0f, 0f), moving.CalculateInterpolatedData(at(2)).item1, 1e-4f);
        }

        [Fact]
        public void MessageStatsCountEachTypesMessagesAndBytesAsTheyAreSentAndReceived()
        {
            StartHostMatch();
            Host.RemotePeer remote = ConnectReadyRemoteClient();
            // Clears counts from match setup so only the two chat messages are counted.
            manager.outgoingMessageStats.ResetStats();
            manager.incomingMessageStats.ResetStats();
            // Payload sizes come from the same wire, so byte counts can be compared exactly.
            int helloSize = wire.CreateUnetMessage(new TestChatMessage("hello"), UnetConnectionId.serverId, UnetMessage.Recipients.AllClients).payload.Length;
            int hiSize = wire.CreateUnetMessage(new TestChatMessage("hi"), UnetConnectionId.serverId, UnetMessage.Recipients.AllClients).payload.Length;

            manager.SendToAllClients(new TestChatMessage("hello"), PeerToPeerSocket.Reliable);
            Send(remote, new TestChatMessage("hi"), 1, UnetMessage.Recipients.ServerOnly);
            Host.Step();

            PeerToPeerMessageStats outgoing = manager.outgoingMessageStats.GetStatsForMessageType(typeof(TestChatMessage));
            PeerToPeerMessageStats incoming = manager.incomingMessageStats.GetStatsForMessageType(typeof(TestChatMessage));
            // One message out; incoming expects two, counting both the host's own hello and the
            // remote's hi.
            Assert.Equal((1, helloSize), (outgoing.numMessages, outgoing.numBytes));
            Assert.Equal((2, helloSize + hiSize), (incoming.numMessages, incoming.numBytes));
            // Only the chat type appears in outgoing stats after the reset.
            Assert.Equal(new[] { typeof(TestChatMessage) }, manager.outgoingMessageStats.allMessageTypes);
        }

        [Fact]
        public void ProxyControllersObjectsAndStatesInitialiseAndSendThroughTheManager()
        {
            StartHostMatch();
            TestNetBehaviour proxy = AskHostToSpawn("TestNetObject", Vector3.zero).GetComponent<TestNetBehaviour>();
            Listen<TestObjectMessage>();
            var initialised = new List<IController>();
            // A controller, a proxy controller by type name, an object and a state, all bound to
            // one spawned behaviour; none may report initialised before the host steps.
            TestPeerController plain = BasePeerToPeerController.Create<TestPeerController>(initialiser, initialised.Add);
            var proxied = (TestProxyController)BasePeerToPeerControllerWithProxy<TestNetBehaviour>.Create("TestProxyController", initialiser, proxy, initialised.Add);
            TestProxyObject proxiedObject = BasePeerToPeerObjectWithProxy<TestNetBehaviour>.Create<TestProxyObject>(initialiser, proxy);
            TestProxyState state = BasePeerToPeerStateWithProxy<TestNetBehaviour>.Create<TestProxyState>(initialiser, proxy);
            Assert.Empty(initialised);

            Host.Step();
            // After one step both controllers call the callback; a set ignores order.
            Assert.Equal(new HashSet<IController> { plain, proxied }, initialised.ToHashSet());
            // On the host the state counts as a server machine and the object as a client machine.
            Assert.True(plain.isInitialised && proxied.isInitialised && state.isServerMachine && proxiedObject.isClientMachine);

            plain.SendToAllClients(new TestObjectMessage(proxy.netId), PeerToPeerSocket.Reliable);
            proxied.SendToServerOnly(new TestObjectMessage(proxy.netId), PeerToPeerSocket.Reliable);
            proxiedObject.SendToSingleClient(new TestObjectMessage(proxy.netId), UnetConnectionId.serverId, PeerToPeerSocket.Reliable);
            // Three messages use the proxy's id; the state's uses Id(99).
            state.SendToServerOnly(new TestObjectMessage(Id(99)), PeerToPeerSocket.Reliable);
            Host.Step();

            Assert.Equal(4, Heard<TestObjectMessage>().Count);
            // Ordered by id text, the three proxy messages must pass all three filters and the
            // Id(99) one must fail.
            Assert.Equal(new[] { true, true, true, false }, Heard<TestObjectMessage>().OrderBy(message => message.networkId.ToString()).Select(message => proxied.Mine(message) && proxiedObject.Mine(message) && state.Mine(message)));
        }
    }
}
