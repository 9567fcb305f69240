// Stand-in for Zenject (DI container): a small working replacement with only what this project uses.
// Factories and memory pools; the container supplies the item factory and the settings when it builds a pool.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public interface IFactory<TValue>
    {
        TValue Create();
    }

    internal class FuncFactory<TValue> : IFactory<TValue>
    {
        private readonly Func<object> _create;

        public FuncFactory(Func<object> create)
        {
            _create = create;
        }

        public TValue Create()
        {
            return (TValue)_create();
        }
    }

    public abstract class PlaceholderFactoryBase
    {
        // Set by the container from the BindFactory binding: creates one value from the given arguments.
        internal Func<object[], object> Creator;
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase
    {
        public virtual TValue Create(TParam1 param)
        {
            return (TValue)Creator(new object[] { param });
        }
    }

    public class MemoryPoolSettings
    {
        public int InitialSize;

        public MemoryPoolSettings()
        {
        }

        public MemoryPoolSettings(int initialSize)
        {
            InitialSize = initialSize;
        }
    }

    public class MemoryPoolBase<TValue>
    {
        private readonly Stack<TValue> _inactive = new Stack<TValue>();
        private IFactory<TValue> _factory;

        [Inject]
        private void Construct(IFactory<TValue> factory, MemoryPoolSettings settings)
        {
            _factory = factory;
            for (var i = 0; i < settings.InitialSize; i++)
            {
                _inactive.Push(CreateItem());
            }
        }

        /// <summary>
        /// An item that is already inactive is pushed again without any check, so it can later be
        /// spawned twice; Zenject rejects returning the same item to a pool twice.
        /// </summary>
        public void Despawn(TValue item)
        {
            OnDespawned(item);
            _inactive.Push(item);
        }

        // Takes an inactive item (or creates one) and calls OnSpawned; the caller then reinitializes it.
        protected TValue GetInternal()
        {
            var item = _inactive.Count > 0 ? _inactive.Pop() : CreateItem();
            OnSpawned(item);
            return item;
        }

        private TValue CreateItem()
        {
            var item = _factory.Create();
            OnCreated(item);
            return item;
        }

        protected virtual void OnCreated(TValue item)
        {
        }

        protected virtual void OnSpawned(TValue item)
        {
        }

        protected virtual void OnDespawned(TValue item)
        {
        }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn()
        {
            var item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1)
        {
            var item = GetInternal();
            Reinitialize(param1, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 param1, TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TParam2, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2)
        {
            var item = GetInternal();
            Reinitialize(param1, param2, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 param1, TParam2 param2, TValue item)
        {
        }
    }

    // Shared by the MonoMemoryPool variants: items wait inactive under the parent they were created under.
    internal static class MonoPoolItems
    {
        public static void Created(Component item, Dictionary<Component, Transform> parents)
        {
            parents[item] = item.transform.parent;
            item.gameObject.SetActive(false);
        }

        public static void Despawned(Component item, Dictionary<Component, Transform> parents)
        {
            item.gameObject.SetActive(false);
            if (parents.TryGetValue(item, out var parent) && item.transform.parent != parent)
            {
                item.transform.SetParent(parent, false);
            }
        }
    }

    public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
    {
        private readonly Dictionary<Component, Transform> _parents = new Dictionary<Component, Transform>();

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, _parents);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            MonoPoolItems.Despawned(item, _parents);
        }
    }

    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
    {
        private readonly Dictionary<Component, Transform> _parents = new Dictionary<Component, Transform>();

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, _parents);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            MonoPoolItems.Despawned(item, _parents);
        }
    }

    public class MonoMemoryPool<TParam1, TParam2, TValue> : MemoryPool<TParam1, TParam2, TValue> where TValue : Component
    {
        private readonly Dictionary<Component, Transform> _parents = new Dictionary<Component, Transform>();

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, _parents);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            MonoPoolItems.Despawned(item, _parents);
        }
    }
}
