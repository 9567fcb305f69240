/*
 * Subscribes to analytics signals on the Zenject signal bus in its constructor and unsubscribes in
 * Dispose. During initialization it fires a game_loaded action in the boarding category.
 */
using System;
using Game.Managers.AsyncManager;
using Zenject;

namespace Game.Managers.AnalyticsManager
{
    public class AnalyticsManager : IDisposable, IInitializable
    {
        private readonly SignalBus _signalBus;

        public AnalyticsManager(SignalBus signalBus)
        {
            _signalBus = signalBus;
            // Subscribing in the constructor requires that the signal is already declared, which
            // its installer does first.
            _signalBus.Subscribe<SimpleAnalyticsSignal>(OnSimpleAnalyticsSignal);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<SimpleAnalyticsSignal>(OnSimpleAnalyticsSignal);
        }

        private void OnSimpleAnalyticsSignal(SimpleAnalyticsSignal signal)
        {
        }

        /// <summary>
        /// Runs as an IInitializable after the container is built, so the fired signal reaches this
        /// manager's own handler.
        /// </summary>
        public void Initialize()
        {
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "boarding",
                Action = "game_loaded"
            });
        }
    }
}
