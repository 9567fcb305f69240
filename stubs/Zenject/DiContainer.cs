// Stand-in for Zenject (DI container): a small working replacement with only what this project uses.
// The container: bindings, resolution (with WhenInjectedInto conditions and ids), injection,
// prefab instantiation and the lifecycle lists (IInitializable, ITickable, ILateTickable, IDisposable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field
        | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id;
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    public class InjectContext
    {
        public InjectContext(DiContainer container)
        {
            Container = container;
        }

        public DiContainer Container { get; }
    }

    public class DiContainer
    {
        private static readonly Type[] LifecycleTypes =
            { typeof(IInitializable), typeof(ITickable), typeof(ILateTickable), typeof(IDisposable) };

        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private readonly HashSet<object> _registered = new HashSet<object>(ReferenceEqualityComparer.Instance);
        // Lifecycle objects, kept sorted by the index of the binding that produced them.
        private readonly List<KeyValuePair<int, object>> _lifecycle = new List<KeyValuePair<int, object>>();
        private readonly Dictionary<Type, int> _lateTickOrders = new Dictionary<Type, int>();
        private SignalBus _signalBus;
        private bool _initialized;
        private bool _disposed;

        public DiContainer()
        {
            Bind<DiContainer>().FromInstance(this);
        }

        // Parent for objects the container creates without an explicit parent; null means the scene root.
        public Transform DefaultParent { get; set; }

        public Binding Bind<TContract>()
        {
            return AddBinding(new[] { typeof(TContract) }, typeof(TContract));
        }

        public Binding BindInterfacesAndSelfTo<T>()
        {
            return AddBinding(new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).ToArray(), typeof(T));
        }

        public Binding BindInstance<T>(T instance)
        {
            return Bind<T>().FromInstance(instance);
        }

        // The factory itself is cached; each Create makes a new TValue through the binding's creation method.
        public Binding BindFactory<TParam1, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TValue>
        {
            var binding = AddBinding(new[] { typeof(TFactory) }, typeof(TValue));
            binding.Wrapper = typeof(TFactory);
            return binding;
        }

        // The pool itself is cached; its items are made through the binding's creation method.
        public Binding BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem>
        {
            var binding = AddBinding(new[] { typeof(TPool) }, typeof(TItem));
            binding.Wrapper = typeof(TPool);
            binding.IsPool = true;
            return binding;
        }

        public void DeclareSignal<TSignal>()
        {
            // The SignalBus is created and bound here on the first signal declaration; in Zenject
            // it is not made by DeclareSignal but must come from SignalBusInstaller.Install before
            // signals are used.
            if (_signalBus == null)
            {
                _signalBus = new SignalBus();
                Bind<SignalBus>().FromInstance(_signalBus);
            }
            _signalBus.Declare(typeof(TSignal));
        }

        public void BindLateTickableExecutionOrder<T>(int order)
        {
            _lateTickOrders[typeof(T)] = order;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null, null);
        }

        public void Inject(object injectable)
        {
            InjectMembers(injectable, null);
        }

        public T Instantiate<T>(params object[] extraArgs)
        {
            return (T)Instantiate(typeof(T), extraArgs, null);
        }

        public T InstantiatePrefabForComponent<T>(GameObject prefab)
        {
            return InstantiatePrefabForComponent<T>(prefab, null);
        }

        public T InstantiatePrefabForComponent<T>(GameObject prefab, Transform parent)
        {
            return (T)InstantiatePrefab(prefab, parent, typeof(T), null, null);
        }

        // Creates the NonLazy bindings and every unconditioned binding of a lifecycle interface.
        public void ResolveRoots()
        {
            var roots = _bindings.Where(b => b.IsNonLazy)
                .Concat(_bindings.Where(b => b.WhenInto == null && b.Contracts.Any(LifecycleTypes.Contains)))
                .Distinct().ToList();
            foreach (var binding in roots)
            {
                GetInstance(binding);
            }
        }

        public void RunInitialize()
        {
            _initialized = true;
            foreach (var entry in _lifecycle.ToArray())
            {
                (entry.Value as IInitializable)?.Initialize();
            }
        }

        public void RunTick()
        {
            foreach (var entry in _lifecycle.ToArray())
            {
                (entry.Value as ITickable)?.Tick();
            }
        }

        public void RunLateTick()
        {
            var lateTickables = _lifecycle.Select(e => e.Value).OfType<ILateTickable>().OrderBy(LateTickOrder).ToArray();
            foreach (var lateTickable in lateTickables)
            {
                lateTickable.LateTick();
            }
        }

        public void RunDispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            var entries = _lifecycle.ToArray();
            for (var i = entries.Length - 1; i >= 0; i--)
            {
                (entries[i].Value as IDisposable)?.Dispose();
            }
        }

        private int LateTickOrder(ILateTickable lateTickable)
        {
            foreach (var pair in _lateTickOrders)
            {
                if (pair.Key.IsInstanceOfType(lateTickable))
                {
                    return pair.Value;
                }
            }
            return 0;
        }

        private Binding AddBinding(Type[] contracts, Type concrete)
        {
            var binding = new Binding(this, contracts, concrete, _bindings.Count);
            _bindings.Add(binding);
            return binding;
        }

        // Bindings of the contract whose id and condition fit; a matching conditional binding wins over unconditioned ones.
        private List<Binding> Matches(Type type, object id, Type consumer)
        {
            var all = _bindings.Where(b => Fits(b, type, id, consumer)).ToList();
            var conditional = all.Where(b => b.WhenInto != null).ToList();
            return conditional.Count > 0 ? conditional : all;
        }

        // WhenInjectedInto(T) fits when the type being injected is T or derives from it.
        private static bool Fits(Binding binding, Type type, object id, Type consumer)
        {
            return binding.Contracts.Contains(type) && Equals(binding.Id, id)
                && (binding.WhenInto == null || (consumer != null && binding.WhenInto.Any(t => t.IsAssignableFrom(consumer))));
        }

        internal object Resolve(Type type, object id, Type consumer)
        {
            var matches = Matches(type, id, consumer);
            if (matches.Count == 1)
            {
                return GetInstance(matches[0]);
            }
            if (matches.Count > 1)
            {
                throw new ZenjectException("Found multiple matches when resolving " + type + Describe(id, consumer));
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var binding in _bindings.Where(b => Fits(b, elementType, id, consumer)).ToList())
                {
                    list.Add(GetInstance(binding));
                }
                return list;
            }
            throw new ZenjectException("Unable to resolve " + type + Describe(id, consumer));
        }

        private static string Describe(object id, Type consumer)
        {
            return (id != null ? " with id '" + id + "'" : "") + (consumer != null ? " while injecting into " + consumer : "");
        }

        internal object GetInstance(Binding binding)
        {
            if (binding.HasInstance)
            {
                return binding.Instance;
            }
            var cache = binding.Cached || binding.Wrapper != null;
            Action<object> early = o =>
            {
                if (cache)
                {
                    binding.Instance = o;
                    binding.HasInstance = true;
                }
            };
            var context = new InjectContext(this);
            object result;
            if (binding.Wrapper == null)
            {
                result = CreateConcrete(binding, context, null, early);
            }
            else if (binding.IsPool)
            {
                var factory = Activator.CreateInstance(typeof(FuncFactory<>).MakeGenericType(binding.Concrete),
                    new Func<object>(() => CreateConcrete(binding, context, null, null)));
                result = Instantiate(binding.Wrapper, new[] { factory, new MemoryPoolSettings(binding.InitialSize) }, early);
            }
            else
            {
                var placeholder = (PlaceholderFactoryBase)Instantiate(binding.Wrapper, null, early);
                placeholder.Creator = args => CreateConcrete(binding, context, args, null);
                result = placeholder;
            }
            early(result);
            Register(result, binding.Index);
            return result;
        }

        private object CreateConcrete(Binding binding, InjectContext context, object[] extraArgs, Action<object> early)
        {
            early = early ?? (o => { });
            if (binding.Creator == null)
            {
                return Instantiate(binding.Concrete, extraArgs, early);
            }
            return binding.Creator(context, extraArgs, early);
        }

        // Registers a bound instance for the lifecycle once; later arrivals are initialized at once.
        private void Register(object instance, int order)
        {
            if (!(instance is IInitializable || instance is ITickable || instance is ILateTickable || instance is IDisposable)
                || !_registered.Add(instance))
            {
                return;
            }
            var index = _lifecycle.FindIndex(e => e.Key > order);
            _lifecycle.Insert(index < 0 ? _lifecycle.Count : index, new KeyValuePair<int, object>(order, instance));
            if (_initialized)
            {
                (instance as IInitializable)?.Initialize();
            }
        }

        internal object Instantiate(Type type, object[] extraArgs, Action<object> early)
        {
            var constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderByDescending(c => c.IsDefined(typeof(InjectAttribute)))
                .ThenByDescending(c => c.IsPublic)
                .ThenByDescending(c => c.GetParameters().Length)
                .First();
            var args = constructor.GetParameters()
                .Select(p => ResolveMember(p.ParameterType, p.GetCustomAttribute<InjectAttribute>()?.Id, type, extraArgs))
                .ToArray();
            var instance = constructor.Invoke(args);
            early?.Invoke(instance);
            InjectMembers(instance, extraArgs);
            return instance;
        }

        // Extra arguments are matched by type first; everything else comes from the bindings.
        private object ResolveMember(Type type, object id, Type consumer, object[] extraArgs)
        {
            // Extra arguments that no constructor parameter, member or method parameter takes are
            // silently ignored here, whereas Zenject reports passed arguments it could not use as
            // an error.
            if (id == null && extraArgs != null)
            {
                foreach (var arg in extraArgs)
                {
                    if (type.IsInstanceOfType(arg))
                    {
                        return arg;
                    }
                }
            }
            return Resolve(type, id, consumer);
        }

        // Injects [Inject] fields and properties, then [Inject] methods, base classes first; each object once.
        internal void InjectMembers(object instance, object[] extraArgs)
        {
            if (instance == null || !_injected.Add(instance))
            {
                return;
            }
            var consumer = instance.GetType();
            var types = new List<Type>();
            for (var t = consumer; t != null && t != typeof(object); t = t.BaseType)
            {
                types.Insert(0, t);
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(flags))
                {
                    var attribute = field.GetCustomAttribute<InjectAttribute>();
                    if (attribute != null)
                    {
                        field.SetValue(instance, ResolveMember(field.FieldType, attribute.Id, consumer, extraArgs));
                    }
                }
                foreach (var property in type.GetProperties(flags))
                {
                    var attribute = property.GetCustomAttribute<InjectAttribute>();
                    if (attribute != null)
                    {
                        property.SetValue(instance, ResolveMember(property.PropertyType, attribute.Id, consumer, extraArgs));
                    }
                }
            }
            foreach (var type in types)
            {
                foreach (var method in type.GetMethods(flags))
                {
                    if (method.IsDefined(typeof(InjectAttribute)))
                    {
                        var args = method.GetParameters()
                            .Select(p => ResolveMember(p.ParameterType, p.GetCustomAttribute<InjectAttribute>()?.Id, consumer, extraArgs))
                            .ToArray();
                        method.Invoke(instance, args);
                    }
                }
            }
        }

        // Clones the prefab while it is inactive, injects every MonoBehaviour of the clone and then
        // restores the active state, so Awake runs after injection.
        internal object InstantiatePrefab(GameObject prefab, Transform parent, Type componentType, object[] extraArgs, Action<object> early)
        {
            var wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            var clone = (GameObject)UObject.Instantiate((UObject)prefab, parent);
            prefab.SetActive(wasActive);
            var component = clone.GetComponentsInChildren<Component>(true).FirstOrDefault(componentType.IsInstanceOfType);
            if (component == null)
            {
                throw new ZenjectException("Could not find component " + componentType + " in prefab " + prefab.name);
            }
            early?.Invoke(component);
            InjectMembers(component, extraArgs);
            foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
            {
                InjectMembers(behaviour, null);
            }
            clone.SetActive(wasActive);
            return component;
        }
    }

    // One binding and its fluent chain; every method returns the same binding.
    public class Binding
    {
        private readonly DiContainer _container;

        internal Binding(DiContainer container, Type[] contracts, Type concrete, int index)
        {
            _container = container;
            Contracts = contracts;
            Concrete = concrete;
            Index = index;
        }

        internal Type[] Contracts { get; }
        internal Type Concrete { get; }
        internal int Index { get; }
        internal object Id { get; private set; }
        internal Type[] WhenInto { get; private set; }
        internal bool Cached { get; private set; }
        internal bool IsNonLazy { get; private set; }
        internal Type Wrapper { get; set; }
        internal bool IsPool { get; set; }
        internal int InitialSize { get; private set; }
        internal object Instance { get; set; }
        internal bool HasInstance { get; set; }
        // Creation method (context, extra args, hook called before member injection); null means "new Concrete".
        internal Func<InjectContext, object[], Action<object>, object> Creator { get; private set; }
        private Func<InjectContext, Transform> _parent;
        private string _gameObjectName;

        public Binding FromInstance(object instance)
        {
            Creator = (context, args, early) =>
            {
                early(instance);
                _container.InjectMembers(instance, null);
                return instance;
            };
            return this;
        }

        public Binding FromMethod(Func<InjectContext, object> method)
        {
            Creator = (context, args, early) => method(context);
            return this;
        }

        public Binding FromResolveGetter<TObj>(Func<TObj, object> getter)
        {
            Creator = (context, args, early) => getter(_container.Resolve<TObj>());
            return this;
        }

        public Binding FromResolveGetter<TObj, TResult>(Func<TObj, TResult> getter)
        {
            Creator = (context, args, early) => getter(_container.Resolve<TObj>());
            return this;
        }

        public Binding FromNewComponentOnNewGameObject()
        {
            Creator = (context, args, early) =>
            {
                // The new GameObject is always created at the scene root: neither UnderTransform
                // nor DefaultParent is applied to this binding, whereas Zenject places the new
                // object under them.
                var gameObject = new GameObject(_gameObjectName ?? Concrete.Name);
                gameObject.SetActive(false);
                var component = gameObject.AddComponent(Concrete);
                early(component);
                _container.InjectMembers(component, args);
                gameObject.SetActive(true);
                return component;
            };
            return this;
        }

        public Binding WithGameObjectName(string name)
        {
            _gameObjectName = name;
            return this;
        }

        public Binding FromComponentInNewPrefab(GameObject prefab)
        {
            // With no UnderTransform the clone gets a null parent and lands at the scene root;
            // DefaultParent is not consulted here, unlike Zenject, which falls back to the
            // context's default parent.
            Creator = (context, args, early) =>
                _container.InstantiatePrefab(prefab, _parent?.Invoke(context), Concrete, args, early);
            return this;
        }

        public Binding UnderTransform(Transform parent)
        {
            _parent = context => parent;
            return this;
        }

        public Binding UnderTransform(Func<InjectContext, Transform> parentGetter)
        {
            _parent = parentGetter;
            return this;
        }

        public Binding FromNewComponentOn(GameObject gameObject)
        {
            return FromNewComponentOn(context => gameObject);
        }

        public Binding FromNewComponentOn(Func<InjectContext, GameObject> gameObjectGetter)
        {
            Creator = (context, args, early) =>
            {
                var component = gameObjectGetter(context).AddComponent(Concrete);
                early(component);
                _container.InjectMembers(component, args);
                return component;
            };
            return this;
        }

        /// <summary>
        /// Identical to AsCached in this stub, so the instance is shared only by this one binding;
        /// in Zenject, AsSingle shares one instance among all bindings of the same concrete type.
        /// </summary>
        public Binding AsSingle()
        {
            Cached = true;
            return this;
        }

        public Binding AsCached()
        {
            Cached = true;
            return this;
        }

        public Binding AsTransient()
        {
            Cached = false;
            return this;
        }

        public Binding NonLazy()
        {
            IsNonLazy = true;
            return this;
        }

        public Binding WhenInjectedInto<T>()
        {
            return WhenInjectedInto(typeof(T));
        }

        public Binding WhenInjectedInto(params Type[] consumers)
        {
            WhenInto = consumers;
            return this;
        }

        public Binding WithId(object id)
        {
            Id = id;
            return this;
        }

        public Binding WithInitialSize(int size)
        {
            InitialSize = size;
            return this;
        }
    }
}
