/*
 * Tracks the companion units the server reports for the local player, indexed both by id and by
 * entity type. Replicated add and remove messages update both dictionaries and fire a
 * ChildCountUpdatedSignal with the new count for that type. A player despawn clears everything and
 * fires ChildCountResetSignal instead. The two dictionaries must change together, since removal
 * looks a child up by id to find which type list holds it.
 */
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using System;
using System.Collections.Generic;
using Zenject;

namespace Game.Managers.ChildManager
{
    public class ChildCountResetSignal { }
    public class ChildCountUpdatedSignal
    {
        public int Count;
        public EntityType EntityType;
    }

    public class ChildManager : IInitializable, IDisposable
    {
        public struct Child
        {
            public ulong Id;
            public EntityType Type;
        }

        /// <summary>
        /// Children grouped by type; a type's list stays in the dictionary, possibly empty, after
        /// its last child is removed.
        /// </summary>
        private readonly Dictionary<EntityType, List<Child>> _childs = new Dictionary<EntityType, List<Child>>();
        /// <summary>
        /// Index by id, used by HasChild and to find a child's type on removal.
        /// </summary>
        private readonly Dictionary<ulong, Child> _childsIds = new Dictionary<ulong, Child>();
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        
        public ChildManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
            _connectionManager.UnlistenMessage(MessageType.ReplicateChildAdded, OnChildAdded);
            _connectionManager.UnlistenMessage(MessageType.ReplicateChildRemoved, OnChildRemoved);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
            _connectionManager.ListenMessage(MessageType.ReplicateChildAdded, OnChildAdded);
            _connectionManager.ListenMessage(MessageType.ReplicateChildRemoved, OnChildRemoved);
        }

        /// <summary>
        /// Types never seen return 0 instead of failing.
        /// </summary>
        public int GetChildCount(EntityType ty)
        {
            if (_childs.TryGetValue(ty, out List<Child> list))
            {
                return list.Count;
            }
            return 0;
        }

        public bool HasChild(ulong id)
        {
            return _childsIds.ContainsKey(id);
        }
        void OnChildRemoved(NetworkMessage obj)
        {
            var content = (ReplicateChildRemoved)obj.Content;
            // Unknown ids are ignored and fire no signal.
            if (_childsIds.ContainsKey(content.Id))
            {
                var child = _childsIds[content.Id];
                _childsIds.Remove(child.Id);
                if (_childs.ContainsKey(child.Type))
                {
                    // Child is a struct, so List.Remove matches by field values and drops the
                    // first entry with the same id and type.
                    _childs[child.Type].Remove(child);
                }
                _signalBus.Fire<ChildCountUpdatedSignal>(new ChildCountUpdatedSignal()
                {
                    Count = GetChildCount(child.Type),
                    EntityType = child.Type
                });
            }
        }

        void OnChildAdded(NetworkMessage obj)
        {
            var content = (ReplicateChildAdded)obj.Content;
            var child = new Child()
            {
                Type = (EntityType)content.Ty,
                Id = content.Id
            };
            if (!_childs.ContainsKey(child.Type))
            {
                _childs.Add(child.Type, new List<Child>());
            }
            // A duplicate id makes Dictionary.Add throw here, before the type list changes, so no
            // signal is fired for it.
            _childsIds.Add(child.Id, child);
            _childs[child.Type].Add(child);
            _signalBus.Fire<ChildCountUpdatedSignal>(new ChildCountUpdatedSignal()
            {
                Count = GetChildCount(child.Type),
                EntityType = child.Type
            });
        }

        void OnPlayerDespawn(NetworkMessage obj)
        {
            // All children go at once, and listeners get a reset signal instead of per-type
            // counts.
            _childs.Clear();
            _childsIds.Clear();
            _signalBus.Fire<ChildCountResetSignal>();
        }
    }
}
