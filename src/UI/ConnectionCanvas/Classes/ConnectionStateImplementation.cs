/*
 * Shows the connection manager's state in the connection status text, starting with the current
 * state and following each change.
 */
using System;
using Game.Managers.ConnectionManager;
using Zenject;

namespace Game.UI.ConnectionCanvas.Classes
{
    public class ConnectionStateImplementation : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly ConnectionManager _connectionManager;
        private readonly UIConnectionStatusText _statusText;

        public ConnectionStateImplementation(SignalBus signalBus, ConnectionManager connectionManager, UIConnectionStatusText statusText)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
            _statusText = statusText;
        }

        /// <summary>
        /// The current state is shown first, so the text is correct even if no change signal ever
        /// arrives.
        /// </summary>
        public void Initialize()
        {
            _statusText.SetText(_connectionManager.GetState().ToString());
            _signalBus.Subscribe<ConnectionStateChangedSignal>(OnStateChanged);
        }

        public void Dispose()
        {
            // TryUnsubscribe does not throw when there is no subscription, e.g. when Dispose runs
            // without Initialize having run.
            _signalBus.TryUnsubscribe<ConnectionStateChangedSignal>(OnStateChanged);
        }

        private void OnStateChanged(ConnectionStateChangedSignal signal)
        {
            // Shows the enum member's name as it is, with no translation.
            _statusText.SetText(signal.State.ToString());
        }
    }
}
