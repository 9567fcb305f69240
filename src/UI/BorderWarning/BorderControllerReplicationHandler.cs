/*
 * Shows the out-of-bounds warning from replicated border-controller messages and hides it whenever
 * the game leaves gameplay. The constructor starts listening for both the network message and the
 * game state signal, and Dispose stops both.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Zenject;

namespace Game.UI.BorderWarning
{
	public class BorderControllerReplicationHandler : System.IDisposable
	{
		private readonly BorderWarning _borderWarning;
		private readonly ConnectionManager _connectionManager;
		private readonly SignalBus _signalBus;

		public BorderControllerReplicationHandler(BorderWarning borderWarning, ConnectionManager connectionManager, SignalBus signalBus)
		{
			_borderWarning = borderWarning;
			_connectionManager = connectionManager;
			_signalBus = signalBus;
			_connectionManager.ListenMessage(ServerDefinitions.MessageType.BorderControllerComponentRepl, OnBorderControllerReplicated);
			_signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
		}

		public void Dispose()
		{
			_connectionManager.UnlistenMessage(ServerDefinitions.MessageType.BorderControllerComponentRepl, OnBorderControllerReplicated);
			_signalBus?.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
		}

		private void OnGameStateChanged(GameStateChangedSignal signal)
		{
			// This only hides the warning; entering gameplay leaves it as it is until the next
			// replication.
			if (signal.CurrentGameState != GameState.Gameplay)
			{
				_borderWarning.Toggle(false);
			}
		}

		private void OnBorderControllerReplicated(ServerDefinitions.NetworkMessage message)
		{
			var repl = (BorderControllerComponentRepl)message.Content;
			// A message without an in-borders value leaves the warning unchanged; a value of false
			// shows it.
			if (repl.IsInBorders != null)
			{
				_borderWarning.Toggle(!repl.IsInBorders.Value);
			}
		}
	}
}
