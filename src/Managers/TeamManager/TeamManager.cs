/*
 * The local player's team. Requests go to the server; the server's team messages become the team
 * window's signals and, when the player's own team changes, a TeamChangedSignal.
 */
using System;
using Game.UI.Windows.TeamWindow.Signals;
using Google.Protobuf;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.TeamManager
{
    /// <summary>
    /// Carries no data: handlers read IsInTeam() and IsAdmin(), which OnTeamChanged updates before
    /// it fires this signal.
    /// </summary>
    public class TeamChangedSignal
    {
    }

    public class TeamManager : IInitializable, IDisposable
    {
        /// <summary>
        /// Holds a copy of a TeamEntry's id and name for AddMemberSignal; Team and JoinRequest
        /// below are filled the same way from the same message class.
        /// </summary>
        public class Member
        {
            public ulong Id;
            public string MemberName;
        }

        public class Team
        {
            public ulong TeamId;
            public string TeamName;
        }

        public class JoinRequest
        {
            public ulong Id;
            public string MemberName;
        }

        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Zero means "in no team". Only OnTeamChanged sets this, never the Request methods, so it
        /// keeps its old value until the server answers.
        /// </summary>
        private ulong _teamId;
        /// <summary>
        /// Like _teamId, this changes only when a TeamChanged message arrives.
        /// </summary>
        private bool _isAdmin;

        public TeamManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
        }

        public bool IsInTeam() => _teamId != 0;

        public bool IsAdmin() => _isAdmin;

        /// <summary>
        /// Registers one handler per incoming team message type. Dispose passes the same handler
        /// methods back, and delegates made from the same method on the same instance compare
        /// equal.
        /// </summary>
        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.TeamAdded, OnTeamAdded);
            _connectionManager.ListenMessage(MessageType.TeamRemoved, OnTeamRemoved);
            _connectionManager.ListenMessage(MessageType.TeamJoinStatus, OnTeamJoinStatus);
            _connectionManager.ListenMessage(MessageType.TeamMemberAdded, OnMemberAdded);
            _connectionManager.ListenMessage(MessageType.TeamMemberRemoved, OnMemberRemoved);
            _connectionManager.ListenMessage(MessageType.TeamJoinRequestAdded, OnJoinRequestAdded);
            _connectionManager.ListenMessage(MessageType.TeamJoinRequestRemoved, OnJoinRequestRemoved);
            _connectionManager.ListenMessage(MessageType.TeamChanged, OnTeamChanged);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.TeamAdded, OnTeamAdded);
            _connectionManager.UnlistenMessage(MessageType.TeamRemoved, OnTeamRemoved);
            _connectionManager.UnlistenMessage(MessageType.TeamJoinStatus, OnTeamJoinStatus);
            _connectionManager.UnlistenMessage(MessageType.TeamMemberAdded, OnMemberAdded);
            _connectionManager.UnlistenMessage(MessageType.TeamMemberRemoved, OnMemberRemoved);
            _connectionManager.UnlistenMessage(MessageType.TeamJoinRequestAdded, OnJoinRequestAdded);
            _connectionManager.UnlistenMessage(MessageType.TeamJoinRequestRemoved, OnJoinRequestRemoved);
            _connectionManager.UnlistenMessage(MessageType.TeamChanged, OnTeamChanged);
        }

        public void RequestCreateTeam(string name) => Send(MessageType.TeamCreate, new TeamCreate() { Name = name });

        public void RequestJoin(ulong teamId) => Send(MessageType.TeamJoin, new TeamTarget() { Id = teamId });

        /// <summary>
        /// Sends the team id this client last heard from the server; when not in a team that id is
        /// 0.
        /// </summary>
        public void RequestLeave() => Send(MessageType.TeamLeave, new TeamTarget() { Id = _teamId });

        public void RequestKick(ulong memberId) => Send(MessageType.TeamKick, new TeamTarget() { Id = memberId });

        public void RequestApprove(ulong id) => Send(MessageType.TeamApprove, new TeamTarget() { Id = id });

        public void RequestDecline(ulong id) => Send(MessageType.TeamDecline, new TeamTarget() { Id = id });

        /// <summary>
        /// The type must match the content class that MessageCodec parses for it, e.g. TeamJoin
        /// with TeamTarget; otherwise the receiver reads the bytes as the wrong message.
        /// </summary>
        private void Send(MessageType type, IMessage content)
        {
            _connectionManager.SendMessage(new NetworkMessage() { MessageType = type, Content = content });
        }

        /// <summary>
        /// Each handler casts Content to the class MessageCodec's table gives for its type
        /// (TeamAdded → TeamEntry), so a mismatched message throws InvalidCastException here.
        /// </summary>
        private void OnTeamAdded(NetworkMessage message)
        {
            var entry = (TeamEntry)message.Content;
            _signalBus.Fire(new AddTeamSignal() { Team = new Team() { TeamId = entry.Id, TeamName = entry.Name } });
        }

        private void OnTeamRemoved(NetworkMessage message)
        {
            _signalBus.Fire(new RemoveTeamSignal() { Id = ((TeamTarget)message.Content).Id });
        }

        private void OnTeamJoinStatus(NetworkMessage message)
        {
            var status = (TeamJoinStatus)message.Content;
            _signalBus.Fire(new SetJoinStatusSignal() { Id = status.Id, Status = status.Status });
        }

        private void OnMemberAdded(NetworkMessage message)
        {
            var entry = (TeamEntry)message.Content;
            _signalBus.Fire(new AddMemberSignal() { Member = new Member() { Id = entry.Id, MemberName = entry.Name } });
        }

        private void OnMemberRemoved(NetworkMessage message)
        {
            _signalBus.Fire(new RemoveMemberSignal() { Id = ((TeamTarget)message.Content).Id });
        }

        private void OnJoinRequestAdded(NetworkMessage message)
        {
            var entry = (TeamEntry)message.Content;
            _signalBus.Fire(new QueueJoinRequestSignal() { JoinRequest = new JoinRequest() { Id = entry.Id, MemberName = entry.Name } });
        }

        private void OnJoinRequestRemoved(NetworkMessage message)
        {
            _signalBus.Fire(new DequeueJoinRequestSignal() { Id = ((TeamTarget)message.Content).Id });
        }

        private void OnTeamChanged(NetworkMessage message)
        {
            var changed = (TeamChanged)message.Content;
            // Both fields are set before any signal fires, so handlers already see the new state.
            _teamId = changed.TeamId;
            _isAdmin = changed.IsAdmin;
            // A TeamId of 0 means the player left or was removed. Pending join requests are
            // cleared before TeamChangedSignal fires, so its handlers find the request queue
            // already empty.
            if (_teamId == 0) _signalBus.Fire(new ClearJoinRequestsSignal());
            _signalBus.Fire(new TeamChangedSignal());
        }
    }
}
