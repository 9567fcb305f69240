/*
 * Starts the game: refreshes the server list, connects to the best server once the list is ready
 * and enters Gameplay when the connection is made. Every state change fires a
 * GameStateChangedSignal.
 */
using System;
using Game.Helpers;
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.Signals
{
    public class GameStateChangedSignal
    {
        public GameState CurrentGameState;
    }
}

namespace Game.Managers.GameManager
{
    public enum GameState
    {
        Loading,
        Connecting,
        Gameplay,
        Disconnected
    }

    /// <summary>
    /// Moves through Loading, Connecting, Gameplay and Disconnected. Tick polls the server list
    /// while Loading, and connection signals drive the later states.
    /// </summary>
    public class GameManager : IInitializable, ITickable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly ServerList _serverList;
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly LogManager.LogManager _logManager;

        public GameState State { get; private set; }

        public GameManager(SignalBus signalBus, ServerList serverList, ConnectionManager.ConnectionManager connectionManager, LogManager.LogManager logManager)
        {
            _signalBus = signalBus;
            _serverList = serverList;
            _connectionManager = connectionManager;
            _logManager = logManager;
        }

        public void Initialize()
        {
            // The subscription is made before anything else, so no connection change is missed.
            _signalBus.Subscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
            // Loading is the only state in which Tick does any work.
            SetState(GameState.Loading);
            _serverList.Refresh();
        }

        public void Dispose()
        {
            _signalBus.TryUnsubscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
        }

        public void Tick()
        {
            // Both branches below leave Loading, so connecting or failing happens only once.
            if (State != GameState.Loading) return;
            if (_serverList.IsReady())
            {
                var server = _serverList.GetBestServer();
                // The secure URL is used when SslDetector reports a secure connection, and the
                // plain one otherwise.
                var url = SslDetector.IsSecureConnection() ? _serverList.GetServerSecureUrl(server) : _serverList.GetServerUrl(server);
                _logManager.Log(LogType.Log, $"Servers fetched: {_serverList.GetServers().Length}, connecting to {server.Label} at {url}");
                _connectionManager.SetCurrentServer(server);
                // Connecting is set before Connect is called. If Connect reports Connected during
                // the call, Gameplay is then not overwritten by Connecting.
                SetState(GameState.Connecting);
                _connectionManager.Connect(url);
            }
            else if (_serverList.IsError())
            {
                _logManager.Log(LogType.Error, "Server list could not be fetched");
                SetState(GameState.Disconnected);
            }
        }

        private void OnConnectionStateChanged(ConnectionStateChangedSignal signal)
        {
            // Only Connected and Disconnected change the game state; any other connection state is
            // ignored.
            if (signal.State == ConnectionManager.ConnectionManager.EState.Connected) SetState(GameState.Gameplay);
            else if (signal.State == ConnectionManager.ConnectionManager.EState.Disconnected) SetState(GameState.Disconnected);
        }

        private void SetState(GameState state)
        {
            State = state;
            _logManager.Log(LogType.Log, "Game state: " + state);
            // State is assigned before the signal fires, so subscribers that read State see the
            // new value.
            _signalBus.Fire(new GameStateChangedSignal() { CurrentGameState = state });
        }
    }
}
