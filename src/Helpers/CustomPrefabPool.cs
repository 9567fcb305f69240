/*
 * Pools prefab instances with one Zenject memory pool per prefab, keyed by the prefab asset
 * itself. A pool is created lazily on the first WarmUp or Spawn for that prefab. Each pool fills
 * itself through a factory that instantiates the prefab under a shared parent through the
 * container, so new instances receive injection. Spawned items are activated and notified through
 * their poolable interface, and despawned items are deactivated. An item goes back to the pool
 * named by its own GetPrefab, so it must report the same prefab it was spawned from. The two-type
 * variant forwards one spawn argument to the item.
 */
using Game.Helpers;
using Zenject;
using UnityEngine;
using System.Collections.Generic;

namespace Game.Helpers
{
    /// <summary>
    /// The pool for items that take no spawn argument.
    /// </summary>
    public class CustomPrefabPool<TValue> where TValue : Component, ICustomPrefabPoolable
    {
        private readonly DiContainer _container;
        private readonly MemoryPoolSettings _memoryPoolSettings;
        private readonly Transform _transformGroup;

        /// <summary>
        /// One entry per distinct prefab reference. Entries are never removed, so each pool lives
        /// as long as this object.
        /// </summary>
        private readonly Dictionary<GameObject, MemoryPool<TValue>> _pools =
            new Dictionary<GameObject, MemoryPool<TValue>>();

        /// <summary>
        /// The memory pool settings and the parent transform are shared by every per-prefab pool
        /// this object creates.
        /// </summary>
        public CustomPrefabPool(DiContainer container, MemoryPoolSettings memoryPoolSettings, Transform transformGroup)
        {
            _container = container;
            _memoryPoolSettings = memoryPoolSettings;
            _transformGroup = transformGroup;
        }

        /// <summary>
        /// Builds the prefab's pool ahead of time, so the initial instances set in the shared
        /// settings exist before the first Spawn. Calling it again for the same prefab does
        /// nothing.
        /// </summary>
        public void WarmUp(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }
        }

        /// <summary>
        /// Reuses an inactive instance when the pool has one; otherwise the pool asks its factory
        /// for a new instance.
        /// </summary>
        public TValue Spawn(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }

            return pool.Spawn();
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the item's reported prefab has
        /// no pool here.
        /// </summary>
        public void Despawn(TValue item)
        {
            _pools[item.GetPrefab()].Despawn(item);
        }

        /// <summary>
        /// The settings and the factory are passed as extra arguments, so the container fills the
        /// pool's injected members with them by type instead of from bindings.
        /// </summary>
        private MemoryPool<TValue> CreatePool(GameObject prefab)
        {
            return _container.Instantiate<CustomMemoryPool<TValue>>(new object[]
            {
                _memoryPoolSettings,
                new ComponentFromPrefabFactory<TValue>(prefab, _container, _transformGroup)
            });
        }
    }

    /// <summary>
    /// The same pooling as above, except that Spawn takes one value that is handed to the item's
    /// OnSpawn.
    /// </summary>
    public class CustomPrefabPool<TParam1, TValue> where TValue : Component, ICustomPrefabPoolable<TParam1>
    {
        private readonly DiContainer _container;
        private readonly MemoryPoolSettings _memoryPoolSettings;
        private readonly Transform _transformGroup;

        /// <summary>
        /// Keyed by prefab reference, as in the argument-free pool.
        /// </summary>
        private readonly Dictionary<GameObject, MemoryPool<TParam1, TValue>> _pools =
            new Dictionary<GameObject, MemoryPool<TParam1, TValue>>();

        public CustomPrefabPool(DiContainer container, MemoryPoolSettings memoryPoolSettings, Transform transformGroup)
        {
            _container = container;
            _memoryPoolSettings = memoryPoolSettings;
            _transformGroup = transformGroup;
        }

        public void WarmUp(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }
        }

        /// <summary>
        /// The argument goes through the pool's Reinitialize to the item's OnSpawn(param) on each
        /// spawn, whether the instance is new or reused.
        /// </summary>
        public TValue Spawn(GameObject prefab, TParam1 param)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }

            return pool.Spawn(param);
        }

        /// <summary>
        /// Requires that GetPrefab still returns the prefab used at spawn; otherwise the lookup
        /// fails or the item lands in another pool.
        /// </summary>
        public void Despawn(TValue item)
        {
            _pools[item.GetPrefab()].Despawn(item);
        }

        /// <summary>
        /// Builds a one-argument pool with the shared settings and a factory for this prefab.
        /// </summary>
        private MemoryPool<TParam1, TValue> CreatePool(GameObject prefab)
        {
            return _container.Instantiate<CustomMemoryPool<TParam1, TValue>>(new object[]
            {
                _memoryPoolSettings,
                new ComponentFromPrefabFactory<TValue>(prefab, _container, _transformGroup)
            });
        }
    }

    /// <summary>
    /// Adds activation and the item's callbacks to the spawn and despawn steps of Zenject's
    /// MonoMemoryPool.
    /// </summary>
    class CustomMemoryPool<TValue> : MonoMemoryPool<TValue> where TValue : Component, ICustomPrefabPoolable
    {
        /// <summary>
        /// Runs on every spawn. The item is activated before OnSpawn, so its callback sees an
        /// active GameObject.
        /// </summary>
        protected override void Reinitialize(TValue item)
        {
            base.Reinitialize(item);
            item.gameObject.SetActive(true);
            item.OnSpawn();
        }

        /// <summary>
        /// OnDespawn runs while the item is still active, and deactivation comes last.
        /// </summary>
        protected override void OnDespawned(TValue item)
        {
            base.OnDespawned(item);
            item.OnDespawn();
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The one-argument counterpart: the item is activated and receives the spawn argument, and on
    /// despawn it is deactivated.
    /// </summary>
    class CustomMemoryPool<TParam1, TValue> : MonoMemoryPool<TParam1, TValue> where TValue : Component, ICustomPrefabPoolable<TParam1>
    {
        protected override void Reinitialize(TParam1 param, TValue item)
        {
            base.Reinitialize(param, item);
            item.gameObject.SetActive(true);
            item.OnSpawn(param);
        }

        protected override void OnDespawned(TValue item)
        {
            base.OnDespawned(item);
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The factory a pool calls whenever it needs a new instance of its prefab.
    /// </summary>
    class ComponentFromPrefabFactory<TValue> : IFactory<TValue> where TValue : Component
    {
        private readonly DiContainer _container;
        private readonly GameObject _prefab;
        private readonly Transform _transformGroup;

        public ComponentFromPrefabFactory(GameObject prefab, DiContainer container, Transform transformGroup)
        {
            _container = container;
            _transformGroup = transformGroup;
            _prefab = prefab;
        }

        public TValue Create()
        {
            // Instantiates the prefab under the shared parent with container injection and returns
            // its TValue component.
            return _container.InstantiatePrefabForComponent<TValue>(_prefab, _transformGroup);
        }
    }
}
