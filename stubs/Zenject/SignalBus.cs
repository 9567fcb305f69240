// Stand-in for Zenject (DI container): a small working replacement with only what this project uses.
// SignalBus: typed publish/subscribe for the signals declared with DiContainer.DeclareSignal<T>().
using System;
using System.Collections.Generic;

namespace Zenject
{
    public class SignalBus
    {
        // Per declared signal type: the callback as given (to find it on unsubscribe) and its invoker.
        private readonly Dictionary<Type, List<KeyValuePair<Delegate, Action<object>>>> _subscriptions =
            new Dictionary<Type, List<KeyValuePair<Delegate, Action<object>>>>();

        internal void Declare(Type signalType)
        {
            if (!_subscriptions.ContainsKey(signalType))
            {
                _subscriptions[signalType] = new List<KeyValuePair<Delegate, Action<object>>>();
            }
        }

        public void Subscribe<TSignal>(Action<TSignal> callback)
        {
            // A callback that is already subscribed is added again here and then runs once per
            // subscription, while Zenject itself throws on such a duplicate subscription.
            GetDeclared(typeof(TSignal)).Add(new KeyValuePair<Delegate, Action<object>>(callback, s => callback((TSignal)s)));
        }

        public void Subscribe<TSignal>(Action callback)
        {
            GetDeclared(typeof(TSignal)).Add(new KeyValuePair<Delegate, Action<object>>(callback, s => callback()));
        }

        public void Unsubscribe<TSignal>(Action<TSignal> callback)
        {
            UnsubscribeOrThrow(typeof(TSignal), callback);
        }

        public void Unsubscribe<TSignal>(Action callback)
        {
            UnsubscribeOrThrow(typeof(TSignal), callback);
        }

        public void TryUnsubscribe<TSignal>(Action<TSignal> callback)
        {
            Remove(typeof(TSignal), callback);
        }

        public void TryUnsubscribe<TSignal>(Action callback)
        {
            Remove(typeof(TSignal), callback);
        }

        public void Fire<TSignal>()
        {
            Fire(Activator.CreateInstance<TSignal>());
        }

        public void Fire<TSignal>(TSignal signal)
        {
            foreach (var subscription in GetDeclared(typeof(TSignal)).ToArray())
            {
                subscription.Value(signal);
            }
        }

        private List<KeyValuePair<Delegate, Action<object>>> GetDeclared(Type signalType)
        {
            if (!_subscriptions.TryGetValue(signalType, out var list))
            {
                throw new ZenjectException("Signal " + signalType + " was not declared");
            }
            return list;
        }

        private void UnsubscribeOrThrow(Type signalType, Delegate callback)
        {
            if (!Remove(signalType, callback))
            {
                throw new ZenjectException("Called Unsubscribe for signal " + signalType + " without a matching subscription");
            }
        }

        private bool Remove(Type signalType, Delegate callback)
        {
            if (!_subscriptions.TryGetValue(signalType, out var list))
            {
                return false;
            }
            var index = list.FindIndex(s => s.Key.Equals(callback));
            if (index < 0)
            {
                return false;
            }
            list.RemoveAt(index);
            return true;
        }
    }
}
