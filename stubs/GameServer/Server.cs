// Stand-in for the game server: one local HTTP port serves the announcement JSON and its mirror
// (chosen by Host header, so a client reaches them through http_proxy), the ping probe, and a
// scripted WebSocket session that speaks the game's MessageCodec and obeys cheat commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ServerDefinitions;
using Socket = System.Net.WebSockets.WebSocket;

namespace GameServer
{
    public class Server
    {
        public string Version = "1.0.0";
        public bool FailAnnouncement;
        public bool FailMirror;
        public bool StatusFalse;
        // Served instead of the one-server announcement when set; "PORT" stands for this server's port.
        public string Announcement;

        private readonly MessageCodec _codec = new MessageCodec();
        private WebApplication _app;
        private int _port;
        private int _clients;

        public int Start(int port = 0)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            _app = builder.Build();
            _app.UseWebSockets();
            _app.Run(Handle);
            _app.StartAsync().GetAwaiter().GetResult();
            _port = new Uri(_app.Urls.First()).Port;
            return _port;
        }

        public void Stop()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        internal void WaitForShutdown()
        {
            _app.WaitForShutdown();
        }

        private async Task Handle(HttpContext context)
        {
            if (context.WebSockets.IsWebSocketRequest)
            {
                using (Socket socket = await context.WebSockets.AcceptWebSocketAsync())
                {
                    Interlocked.Increment(ref _clients);
                    try
                    {
                        await new Session(this, socket).Run(_app.Lifetime.ApplicationStopping);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _clients);
                    }
                }

                return;
            }

            string host = context.Request.Host.Host;
            bool mirror = host.StartsWith("announcement-mirror.");
            if (!mirror && !host.StartsWith("announcement."))
            {
                await context.Response.WriteAsync("pong");
                return;
            }

            if (mirror ? FailMirror : FailAnnouncement)
            {
                context.Response.StatusCode = 500;
                return;
            }

            context.Response.ContentType = "application/json";
            if (Announcement != null)
            {
                await context.Response.WriteAsync(Announcement.Replace("PORT", _port.ToString()));
                return;
            }

            await context.Response.WriteAsync(JsonSerializer.Serialize(new
            {
                status = !StatusFalse,
                servers = new[]
                {
                    new
                    {
                        version = Version, label = "local-1", region = "local", ip = "127.0.0.1", port = _port, ping_port = _port,
                        ssl_host = "127.0.0.1", ssl_port = _port, ssl_ping_port = _port, client_count = _clients, connections_limit = 100,
                        game_mode = "normal", map = "default", load_avg = 0, load_max = 100, top_player_level = 0,
                        top_player_name = "", top_player_score = 0, custom_mode = false, @private = false
                    }
                }
            }));
        }

        private byte[] Encode(MessageType type, IMessage content)
        {
            using (var memoryStream = new MemoryStream())
            using (var codedOutputStream = new CodedOutputStream(memoryStream))
            {
                return _codec.Encode(type, content, memoryStream, codedOutputStream);
            }
        }

        // One client's game: its player, id counter, pending join requests and team.
        private class Session
        {
            private readonly Server _server;
            private readonly Socket _socket;
            private readonly Dictionary<ulong, string> _joinRequests = new Dictionary<ulong, string>();
            private readonly ulong _player = 1;
            private ulong _nextId = 2;
            private ulong _team;
            private readonly Dictionary<ulong, List<TeamEntry>> _members = new Dictionary<ulong, List<TeamEntry>>();

            public Session(Server server, Socket socket)
            {
                _server = server;
                _socket = socket;
            }

            public async Task Run(CancellationToken stopping)
            {
                byte[][] parts =
                {
                    _server.Encode(MessageType.Authorized, new Authorized()),
                    _server.Encode(MessageType.PlayerSpawn, new PlayerSpawn { Id = _player }),
                    _server.Encode(MessageType.CoinsUpdated, new CoinsUpdated { Coins = 100 })
                };
                var packed = new PackedMessage { Message = ByteString.CopyFrom(parts.SelectMany(part => part).ToArray()) };
                packed.Sizes.AddRange(parts.Select(part => (uint)part.Length));

                var buffer = new byte[8192];
                var frame = new MemoryStream();
                try
                {
                    await Send(MessageType.PackedMessage, packed);
                    while (true)
                    {
                        WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), stopping);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", stopping);
                            return;
                        }

                        frame.Write(buffer, 0, result.Count);
                        if (!result.EndOfMessage) continue;

                        byte[] bytes = frame.ToArray();
                        frame.SetLength(0);
                        try
                        {
                            await Handle(_server._codec.Decode(bytes));
                        }
                        catch (Exception e) when (e is not WebSocketException)
                        {
                            Console.Error.WriteLine("GameServer: skipped a malformed message: " + e.Message);
                        }
                    }
                }
                catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
                {
                }
            }

            private Task Send(MessageType type, IMessage content)
            {
                return _socket.SendAsync(_server.Encode(type, content), WebSocketMessageType.Binary, true, CancellationToken.None);
            }

            private async Task Handle(NetworkMessage message)
            {
                ulong target = (message.Content as TeamTarget)?.Id ?? 0;
                switch (message.MessageType)
                {
                    case MessageType.ChatMessageInput:
                        await Send(MessageType.ChatMessage, new ChatMessage { Id = _player, Message = ((ChatMessageInput)message.Content).Message });
                        break;
                    case MessageType.TeamChatMessageInput:
                        await Send(MessageType.ChatMessage, new ChatMessage { Id = _player, Message = "[team] " + ((TeamChatMessageInput)message.Content).Message });
                        break;
                    case MessageType.InputCheatMessage:
                        await Cheat(((InputCheatMessage)message.Content).Command);
                        break;
                    case MessageType.TeamCreate:
                        _team = _nextId++;
                        await Send(MessageType.TeamAdded, new TeamEntry { Id = _team, Name = ((TeamCreate)message.Content).Name });
                        await Send(MessageType.TeamChanged, new TeamChanged { TeamId = _team, IsAdmin = true });
                        Members().Add(new TeamEntry { Id = _player, Name = "Player" });
                        await Send(MessageType.TeamMemberAdded, Members()[^1]);
                        break;
                    case MessageType.TeamJoin:
                        _team = target;
                        await Send(MessageType.TeamChanged, new TeamChanged { TeamId = _team, IsAdmin = false });
                        Members().Add(new TeamEntry { Id = _player, Name = "Player" });
                        foreach (var member in Members()) await Send(MessageType.TeamMemberAdded, member);
                        break;
                    case MessageType.TeamLeave:
                        foreach (var member in Members()) await Send(MessageType.TeamMemberRemoved, new TeamTarget { Id = member.Id });
                        Members().RemoveAll(member => member.Id == _player);
                        _team = 0;
                        await Send(MessageType.TeamChanged, new TeamChanged { TeamId = 0, IsAdmin = false });
                        break;
                    case MessageType.TeamKick:
                        Members().RemoveAll(member => member.Id == target);
                        await Send(MessageType.TeamMemberRemoved, new TeamTarget { Id = target });
                        break;
                    case MessageType.TeamApprove:
                        _joinRequests.Remove(target, out string name);
                        await Send(MessageType.TeamJoinRequestRemoved, new TeamTarget { Id = target });
                        Members().Add(new TeamEntry { Id = target, Name = name ?? "" });
                        await Send(MessageType.TeamMemberAdded, Members()[^1]);
                        break;
                    case MessageType.TeamDecline:
                        _joinRequests.Remove(target);
                        await Send(MessageType.TeamJoinRequestRemoved, new TeamTarget { Id = target });
                        break;
                }
            }

            // The members of the player's team, in the order they joined.
            private List<TeamEntry> Members()
            {
                if (!_members.TryGetValue(_team, out var members)) _members[_team] = members = new List<TeamEntry>();
                return members;
            }

            private async Task Cheat(string command)
            {
                string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) return;
                string rest = string.Join(" ", words.Skip(1));
                switch (words[0])
                {
                    case "coins":
                        await Send(MessageType.CoinsUpdated, new CoinsUpdated { Coins = int.Parse(words[1]) });
                        break;
                    case "child":
                        if (words[1] == "add") await Send(MessageType.ReplicateChildAdded, new ReplicateChildAdded { Id = _nextId++, Ty = uint.Parse(words[2]) });
                        else if (words[1] == "remove") await Send(MessageType.ReplicateChildRemoved, new ReplicateChildRemoved { Id = ulong.Parse(words[2]) });
                        break;
                    case "despawn":
                        await Send(MessageType.PlayerDespawn, new PlayerDespawn());
                        break;
                    case "spawn":
                        await Send(MessageType.PlayerSpawn, new PlayerSpawn { Id = _player });
                        break;
                    case "logout":
                        await Send(MessageType.LoggedOut, new LoggedOut());
                        break;
                    case "border":
                        if (words[1] == "in" || words[1] == "out")
                            await Send(MessageType.BorderControllerComponentRepl, new BorderControllerComponentRepl { IsInBorders = words[1] == "in" });
                        break;
                    case "crit":
                        await Send(MessageType.RPCCriticalDamage, new RPCCriticalDamage { To = _player });
                        break;
                    case "team":
                        if (words.Length == 3 && words[1] == "remove") await Send(MessageType.TeamRemoved, new TeamTarget { Id = ulong.Parse(words[2]) });
                        else if (words.Length == 4 && words[1] == "status") await Send(MessageType.TeamJoinStatus, new TeamJoinStatus { Id = ulong.Parse(words[2]), Status = words[3] == "1" });
                        else if (words.Length > 1) await Send(MessageType.TeamAdded, new TeamEntry { Id = _nextId++, Name = rest });
                        break;
                    case "joinrequest":
                        ulong id = _nextId++;
                        _joinRequests[id] = rest;
                        await Send(MessageType.TeamJoinRequestAdded, new TeamEntry { Id = id, Name = rest });
                        break;
                }
            }
        }
    }
}
