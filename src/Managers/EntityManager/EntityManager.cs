/*
 * Keeps the entities the server replicates. PlayerSpawn creates the local player's entity at the
 * given position and PlayerDespawn removes it.
 */
using System;
using System.Collections.Generic;
using Game.Managers.EntityManager.Entities;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public interface IEntity
    {
        Transform GetTransform();
    }

    public class Entity : MonoBehaviour, IEntity
    {
        public Transform GetTransform() => transform;
    }
}

namespace Game.Managers.EntityManager
{
    /// <summary>
    /// Holds the replicated entities by server id. Only the local player is ever added, and it is
    /// replaced on every spawn message.
    /// </summary>
    public class EntityManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly Dictionary<ulong, IEntity> _entities = new Dictionary<ulong, IEntity>();

        public ulong Id { get; private set; }
        public IEntity PlayerEntity { get; private set; }

        public EntityManager(ConnectionManager.ConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
        }

        /// <summary>
        /// Registers the two message handlers. Dispose unregisters the same method groups.
        /// </summary>
        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.PlayerSpawn, OnPlayerSpawn);
            _connectionManager.ListenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.PlayerSpawn, OnPlayerSpawn);
            _connectionManager.UnlistenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
        }

        /// <summary>
        /// Returns null for an id that is not held.
        /// </summary>
        public IEntity GetById(ulong id)
        {
            return _entities.TryGetValue(id, out var entity) ? entity : null;
        }

        private void OnPlayerSpawn(NetworkMessage message)
        {
            // The content is cast directly, so a spawn message whose content is not a PlayerSpawn
            // throws InvalidCastException.
            var spawn = (PlayerSpawn)message.Content;
            // Any current player is removed first, so a second spawn does not leave the old object
            // or its dictionary entry behind.
            OnPlayerDespawn(message);
            var entity = new GameObject("Player").AddComponent<Entity>();
            // The spawn's X and Y become the world x and y, with z at 0.
            entity.transform.position = new Vector3(spawn.X, spawn.Y, 0);
            Id = spawn.Id;
            PlayerEntity = entity;
            _entities[Id] = entity;
        }

        private void OnPlayerDespawn(NetworkMessage message)
        {
            // Returns early when there is no player, so a despawn before any spawn does nothing.
            if (PlayerEntity == null) return;
            _entities.Remove(Id);
            // Destroy takes effect at the end of the frame, but the reference and entry are
            // cleared at once.
            UnityEngine.Object.Destroy(((Entity)PlayerEntity).gameObject);
            PlayerEntity = null;
        }
    }
}
