/*
 * Keeps the client's coin balance in step with server messages and republishes it on the signal
 * bus. Once initialized, it listens through the connection manager for coin updates, logouts and
 * authorizations. Each coin update stores the amount and fires a CoinsUpdatedSignal, and a logout
 * resets the balance to zero. A ready flag is announced through CoinsManagerReadySignal on every
 * change. It is true after Initialize, false from authorization until the next coin update, and
 * true again after logout.
 */
using Zenject;
using ServerDefinitions;
using System;
using Game.Managers.ConnectionManager;

namespace Game.Managers.CoinsManager
{
    public class CoinsUpdatedSignal
    {
        public int Coins;
    }
    public class CoinsManager : System.IDisposable, Zenject.IInitializable
    {
        readonly Game.Managers.ConnectionManager.ConnectionManager _connectionManager;
        readonly SignalBus _signalBus;
        /// <summary>
        /// The last balance received; it is zero until the first update and again after logout.
        /// </summary>
        int _coins;
        bool _isReady = false;

        public CoinsManager(SignalBus signalBus,Game.Managers.ConnectionManager.ConnectionManager connectionManager)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.CoinsUpdated, OnCoinsUpdated);
            _connectionManager.UnlistenMessage(MessageType.LoggedOut, OnLoggedOut); ;
            _connectionManager.UnlistenMessage(MessageType.Authorized, OnAuthorized);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.CoinsUpdated, OnCoinsUpdated);
            _connectionManager.ListenMessage(MessageType.LoggedOut, OnLoggedOut);
            _connectionManager.ListenMessage(MessageType.Authorized, OnAuthorized);

            SetReady(true);
        }

        /// <summary>
        /// Authorization clears the ready flag so readers of IsReady wait for the server's fresh
        /// balance; the next CoinsUpdated message sets it again.
        /// </summary>
        void OnAuthorized(NetworkMessage obj)
        {
            SetReady(false);
        }

        void SetReady(bool b)
        {
            _isReady = b;
            _signalBus.Fire<CoinsManagerReadySignal>(new CoinsManagerReadySignal()
            {
                Flag = _isReady
            });
        }
        void OnLoggedOut(NetworkMessage obj)
        {
            _coins = 0;
            _signalBus.Fire<CoinsUpdatedSignal>(new CoinsUpdatedSignal()
            {
                Coins = _coins
            });
            SetReady(true);
        }
        void OnCoinsUpdated(NetworkMessage obj)
        {
            var content = (CoinsUpdated)obj.Content;
            _coins = content.Coins;
            SetReady(true);
            _signalBus.Fire<CoinsUpdatedSignal>(new CoinsUpdatedSignal()
            {
                Coins = _coins
            });
        }

        public int GetCoins()
        {
            return _coins;
        }

        public bool IsReady()
        {
            return _isReady;
        }
    }
}
