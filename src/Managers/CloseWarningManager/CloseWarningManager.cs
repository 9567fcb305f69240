/*
 * Ties a handler for GameStateChangedSignal to the container lifecycle. Initialize subscribes it
 * on the signal bus and Dispose unsubscribes it, so the handler receives game state changes only
 * while the manager is alive.
 */
using System;
using Game.Managers.GameManager.Signals;
using Game.Systems.LocalizationSystem;
using Zenject;

namespace Game.Managers.CloseWarningManager
{
    public class CloseWarningManager : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly LocalizationSystem _localizationSystem;

        public CloseWarningManager(SignalBus signalBus, LocalizationSystem localizationSystem)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
        }

        /// <summary>
        /// Called by the signal bus for each game state change while subscribed.
        /// </summary>
        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
        }

        /// <inheritdoc />
        public void Initialize()
        {
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
    }
}
