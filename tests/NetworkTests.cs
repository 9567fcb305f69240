/*
 * Tests the server list fetched from the announcement or its mirror, and the ConnectionManager
 * that connects, sends and dispatches network messages by type. ServerListTests set the response
 * body or the failure flags of the test Server, rebuild the scene and wait until the list is ready
 * or in error. ConnectionTests register listeners per message type and compare what they receive
 * after Play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using Xunit;
using Zenject;

namespace Tests
{
    public class ServerListTests : Scene
    {
        /// <summary>
        /// Builds one announcement entry: ping_port is inserted unquoted, so it must be a number or
        /// the PORT token that the entry uses for port, and ssl_host is the label followed by
        /// ".example".
        /// </summary>
        private static string Entry(string label, string pingPort = "PORT", int clients = 0, string version = "1.0.0") =>
            $$"""{"version":"{{version}}","label":"{{label}}","region":"r","ip":"127.0.0.1","port":PORT,"ping_port":{{pingPort}},"ssl_host":"{{label}}.example","ssl_port":443,"client_count":{{clients}},"connections_limit":100}""";

        private ServerList Fetch(params string[] servers)
        {
            // The announcement is set before rebuilding, so the list built from it reads these
            // entries.
            Server.Announcement = "{\"status\":true,\"servers\":[" + string.Join(",", servers) + "]}";
            Build();
            var list = Get<ServerList>();
            StepUntil(() => list.IsReady() || list.IsError());
            return list;
        }

        [Fact]
        public void KeepsTheClientsVersionProbesOncePerLabelGroupAndGivesTheUrls()
        {
            // Port 1 refuses: eu-2 is not probed and takes eu-1's ping; us-1's probe fails, so it is dropped.
            var list = Fetch(Entry("eu-1"), Entry("eu-2", pingPort: "1"), Entry("eu-3", version: "0.9.0"), Entry("us-1", pingPort: "1"));
            Assert.True(list.IsReady());
            // eu-3 is dropped for its version 0.9.0, and us-1 for its failed probe.
            Assert.Equal(new[] { "eu-1", "eu-2" }, list.GetServers().Select(server => server.Label));
            Assert.Equal(list.GetServerByLabel("eu-1").Ping, list.GetServerByLabel("eu-2").Ping);
            Assert.True(list.HasServer("eu-2"));
            Assert.False(list.HasServer("us-1"));
            // The plain URL uses the entry's ip with the port of the default HTTP proxy, and the
            // secure one uses ssl_host and ssl_port.
            Assert.Equal("ws://127.0.0.1:" + ((WebProxy)HttpClient.DefaultProxy).Address.Port, list.GetServerUrl(list.GetServerByLabel("eu-2")));
            Assert.Equal("wss://eu-2.example:443", list.GetServerSecureUrl(list.GetServerByLabel("eu-2")));

            // When the only server's probe fails, the list ends in error rather than ready but
            // empty.
            Assert.True(Fetch(Entry("eu-1", pingPort: "1")).IsError());
        }

        [Theory]
        [InlineData(true, false, false, true)]
        [InlineData(true, true, false, false)]
        [InlineData(false, false, true, false)]
        public void FallsBackToTheMirrorAndFailsWhenBothFailOrTheStatusIsFalse(bool failAnnouncement, bool failMirror, bool statusFalse, bool ready)
        {
            // Cases: a failed announcement with a working mirror gives ready, both failing gives
            // error, and a status of false gives error.
            Server.FailAnnouncement = failAnnouncement;
            Server.FailMirror = failMirror;
            Server.StatusFalse = statusFalse;
            Build();
            var list = Get<ServerList>();
            StepUntil(() => list.IsReady() || list.IsError());
            Assert.Equal(ready, list.IsReady());
            Assert.Equal(!ready, list.IsError());
        }

        [Fact]
        public void BestServerHasTheLowestPingThenTheHighestPrioritySkippingFullOnes()
        {
            // One label group, so equal pings; priorities 0.5, 0 (full), 0.4, 0.96.
            var list = Fetch(Entry("eu-4", clients: 50), Entry("eu-1", clients: 100), Entry("eu-2", clients: 10), Entry("eu-3", clients: 24));
            // With equal pings the highest priority wins, which is eu-3.
            Assert.Equal("eu-3", list.GetBestServer().Label);

            // eu-1 now has the lowest ping but is full, so it is skipped and eu-3 still wins among
            // the rest.
            foreach (var server in list.GetServers()) server.Ping = server.Label == "eu-1" ? 1 : 2;
            Assert.Equal("eu-3", list.GetBestServer().Label);

            // A lower ping beats a higher priority, so eu-2 wins once it shares ping 1 with the
            // full eu-1.
            list.GetServerByLabel("eu-2").Ping = 1;
            Assert.Equal("eu-2", list.GetBestServer().Label);

            // When every server is full none is skipped, and the lowest ping, eu-1, wins.
            foreach (var server in list.GetServers()) server.ClientCount = 100;
            Assert.Equal("eu-1", list.GetBestServer().Label);
        }
    }

    public class ConnectionTests : Scene
    {
        /// <summary>
        /// The first three messages after connecting, in the order they arrive.
        /// </summary>
        private static readonly MessageType[] FirstMessages = { MessageType.Authorized, MessageType.PlayerSpawn, MessageType.CoinsUpdated };

        private List<NetworkMessage> Listen(ConnectionManager connection, params MessageType[] types)
        {
            var received = new List<NetworkMessage>();
            // Every type gets the same list's Add, so all listened messages land in one list in
            // arrival order.
            foreach (var type in types) connection.ListenMessage(type, received.Add);
            return received;
        }

        [Fact]
        public void ConnectsDispatchesPerTypeSendsAndDisconnects()
        {
            var connection = Get<ConnectionManager>();
            var states = new List<ConnectionManager.EState>();
            Get<SignalBus>().Subscribe<ConnectionStateChangedSignal>(signal => states.Add(signal.State));
            // A listener throwing NullReferenceException does not stop the next one.
            connection.ListenMessage(MessageType.Authorized, message => throw new NullReferenceException());
            var received = Listen(connection, FirstMessages);
            Action<NetworkMessage> onChat = received.Add;
            connection.ListenMessage(MessageType.ChatMessage, onChat);

            Play();
            StepUntil(() => received.Count == 3);
            // Only the three listened types are recorded, in the order they arrived.
            Assert.Equal(FirstMessages, received.Select(message => message.MessageType));
            int receivedBytes = connection.GetReceivedBytes();
            Assert.True(receivedBytes > 0);

            // The server echoes chat input back as a ChatMessage, and that echo adds to the
            // received bytes.
            connection.SendMessage(new NetworkMessage { MessageType = MessageType.ChatMessageInput, Content = new ChatMessageInput { Message = "hi" } });
            StepUntil(() => received.Count == 4);
            Assert.Equal("hi", ((ChatMessage)received[3].Content).Message);
            Assert.True(connection.GetSendedBytes() > 0);
            Assert.True(connection.GetReceivedBytes() > receivedBytes);

            // The echo of the second chat line comes before the coins but is no longer dispatched.
            connection.UnlistenMessage(MessageType.ChatMessage, onChat);
            connection.SendMessage(new NetworkMessage { MessageType = MessageType.ChatMessageInput, Content = new ChatMessageInput { Message = "again" } });
            connection.SendMessage(new NetworkMessage { MessageType = MessageType.InputCheatMessage, Content = new InputCheatMessage { Command = "coins 5" } });
            StepUntil(() => received.Count == 5);
            // The fifth recorded message is the coins update, which carries the 5 set by the
            // cheat.
            Assert.Equal(5, ((CoinsUpdated)received[4].Content).Coins);

            // Disconnect changes the state at once, without a frame, and the signal saw exactly
            // Connecting, Connected and Disconnected.
            connection.Disconnect();
            Assert.Equal(ConnectionManager.EState.Disconnected, connection.GetState());
            Assert.Equal(new[] { ConnectionManager.EState.Connecting, ConnectionManager.EState.Connected, ConnectionManager.EState.Disconnected }, states);
        }

        [Fact]
        public void PausedDispatchKeepsThePackedMessagesUntilResumedThenSplitsThemInOrder()
        {
            var connection = Get<ConnectionManager>();
            var received = Listen(connection, FirstMessages);
            // Dispatch is paused before connecting, so the first messages arrive as bytes but are
            // not handed to listeners.
            connection.ToggleInputQueueProcessing(false);

            Play();
            StepUntil(() => connection.GetReceivedBytes() > 0);
            // Ten more frames still dispatch nothing.
            Step(10);
            Assert.Empty(received);

            connection.ToggleInputQueueProcessing(true);
            // A single frame after resuming dispatches all three in order with their content
            // intact: player id 1 and 100 coins.
            Step();
            Assert.Equal(FirstMessages, received.Select(message => message.MessageType));
            Assert.Equal(1ul, ((PlayerSpawn)received[1].Content).Id);
            Assert.Equal(100, ((CoinsUpdated)received[2].Content).Coins);
        }
    }
}
