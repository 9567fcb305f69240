/*
 * A transport that ConnectionManager drives: it connects to a URL, reports connect, disconnect and
 * decoded messages through listeners, sends encoded bytes and counts the bytes moved.
 */
using System;

namespace Game.Managers.ConnectionManager {
  public enum eConnectionState {
    Disconnected,
    Connecting,
    Connected
  }

  public interface IConnection {
    void Connect(string url);
    void AddConnectListener(Action action);
    void AddDisconnectListener(Action action);
    void AddMessageListener(Action<ServerDefinitions.NetworkMessage> action);
    void SendMessage(byte[] msg);
    void ForceDisconnect();
    int GetSendedBytes();
    int GetReceivedBytes();
  }
}
