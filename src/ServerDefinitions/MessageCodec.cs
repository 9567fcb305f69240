/*
 * The wire format shared with the game server: each message is its type as a varint followed by
 * the protobuf encoding of its content. Decode picks the parser registered for the type.
 */
using System.Collections.Generic;
using System.IO;
using Google.Protobuf;

namespace ServerDefinitions
{
    /// <summary>
    /// Each member's position is its number on the wire: PackedMessage 0, Authorized 1, TeamJoin
    /// 15, TeamChanged 27. Inserting or reordering members changes those numbers and breaks
    /// agreement with the server.
    /// </summary>
    public enum MessageType
    {
        PackedMessage,
        Authorized,
        LoggedOut,
        PlayerSpawn,
        PlayerDespawn,
        ChatMessage,
        ChatMessageInput,
        TeamChatMessageInput,
        InputCheatMessage,
        CoinsUpdated,
        ReplicateChildAdded,
        ReplicateChildRemoved,
        BorderControllerComponentRepl,
        RPCCriticalDamage,
        TeamCreate,
        TeamJoin,
        TeamLeave,
        TeamKick,
        TeamApprove,
        TeamDecline,
        TeamAdded,
        TeamRemoved,
        TeamJoinStatus,
        TeamMemberAdded,
        TeamMemberRemoved,
        TeamJoinRequestAdded,
        TeamJoinRequestRemoved,
        TeamChanged
    }

    public enum EntityType
    {
        Player,
        Animal,
        Building
    }

    public enum Badge
    {
        Leader,
        Vip
    }

    public enum ItemType
    {
        Log,
        Stone
    }

    /// <summary>
    /// Content's runtime class is the one the parser for MessageType produces, and receivers cast
    /// it on that basis.
    /// </summary>
    public class NetworkMessage
    {
        public MessageType MessageType;
        public IMessage Content;
    }

    public class MessageCodec
    {
        /// <summary>
        /// Several types share a parser because they carry the same fields: an id alone
        /// (TeamTarget) or an id and a name (TeamEntry). A type missing from this table makes
        /// Decode throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<MessageType, MessageParser> _parsers = new Dictionary<MessageType, MessageParser>()
        {
            { MessageType.PackedMessage, PackedMessage.Parser },
            { MessageType.Authorized, Authorized.Parser },
            { MessageType.LoggedOut, LoggedOut.Parser },
            { MessageType.PlayerSpawn, PlayerSpawn.Parser },
            { MessageType.PlayerDespawn, PlayerDespawn.Parser },
            { MessageType.ChatMessage, ChatMessage.Parser },
            { MessageType.ChatMessageInput, ChatMessageInput.Parser },
            { MessageType.TeamChatMessageInput, TeamChatMessageInput.Parser },
            { MessageType.InputCheatMessage, InputCheatMessage.Parser },
            { MessageType.CoinsUpdated, CoinsUpdated.Parser },
            { MessageType.ReplicateChildAdded, ReplicateChildAdded.Parser },
            { MessageType.ReplicateChildRemoved, ReplicateChildRemoved.Parser },
            { MessageType.BorderControllerComponentRepl, BorderControllerComponentRepl.Parser },
            { MessageType.RPCCriticalDamage, RPCCriticalDamage.Parser },
            { MessageType.TeamCreate, TeamCreate.Parser },
            { MessageType.TeamJoin, TeamTarget.Parser },
            { MessageType.TeamLeave, TeamTarget.Parser },
            { MessageType.TeamKick, TeamTarget.Parser },
            { MessageType.TeamApprove, TeamTarget.Parser },
            { MessageType.TeamDecline, TeamTarget.Parser },
            { MessageType.TeamAdded, TeamEntry.Parser },
            { MessageType.TeamRemoved, TeamTarget.Parser },
            { MessageType.TeamJoinStatus, TeamJoinStatus.Parser },
            { MessageType.TeamMemberAdded, TeamEntry.Parser },
            { MessageType.TeamMemberRemoved, TeamTarget.Parser },
            { MessageType.TeamJoinRequestAdded, TeamEntry.Parser },
            { MessageType.TeamJoinRequestRemoved, TeamTarget.Parser },
            { MessageType.TeamChanged, TeamChanged.Parser }
        };

        /// <summary>
        /// The content has no length prefix and runs to the end of the buffer. The coded stream
        /// must write into memoryStream, and memoryStream should start empty, because ToArray
        /// returns everything in it. Example: TeamJoin is 15, so a single varint byte 0x0F comes
        /// before the TeamTarget fields.
        /// </summary>
        public byte[] Encode(MessageType type, IMessage content, MemoryStream memoryStream, CodedOutputStream codedOutputStream)
        {
            codedOutputStream.WriteUInt32((uint)type);
            content.WriteTo(codedOutputStream);
            // CodedOutputStream buffers its writes; without Flush, memoryStream can be missing the
            // last bytes.
            codedOutputStream.Flush();
            return memoryStream.ToArray();
        }

        public NetworkMessage Decode(byte[] bytes)
        {
            return Decode(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads only bytes[offset, offset + length), so a slice of a larger buffer can be decoded
        /// without copying it. ParseFrom consumes the rest of that range as the content. An unknown
        /// type number such as 28 still casts to MessageType, but the lookup below then throws.
        /// </summary>
        public NetworkMessage Decode(byte[] bytes, int offset, int length)
        {
            var input = new CodedInputStream(bytes, offset, length);
            var type = (MessageType)input.ReadUInt32();
            var content = _parsers[type].ParseFrom(input);
            return new NetworkMessage() { MessageType = type, Content = content };
        }
    }
}
