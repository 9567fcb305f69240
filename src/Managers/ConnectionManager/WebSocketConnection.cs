/*
 * Drives one WebSocket from the main thread. Connect starts a coroutine that opens the socket.
 * Open, error and close results are passed to the main thread through the async manager. While
 * connected, each Tick drains all received frames and decodes them, splitting packed frames into
 * their inner messages. It then dispatches the decoded messages to message listeners and sends the
 * queued byte arrays. Disconnect notifies listeners only on the first call after a
 * non-disconnected state, so repeated error and close handling fires a single event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.LogManager;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Managers.ConnectionManager {
  public class WebSocketConnection : IConnection, ITickable, IDisposable {
    private readonly AsyncManager.AsyncManager _asyncManager;
    private readonly LogManager.LogManager _logManager;
    private readonly ServerDefinitions.MessageCodec _messageCodec;

    private readonly Queue<ServerDefinitions.NetworkMessage> _receivedMessagesQueue = new Queue<ServerDefinitions.NetworkMessage>(128);

    private readonly Queue<byte[]> _sendMessagesQueue = new Queue<byte[]>(128);
    private int _received;
    private int _sended;
    private eConnectionState _status;
    private WebSocket _webSocket;

    public WebSocketConnection(AsyncManager.AsyncManager asyncManager, ServerDefinitions.MessageCodec messageCodec,
      LogManager.LogManager logManager) {
      _asyncManager = asyncManager;
      _messageCodec = messageCodec;
      _logManager = logManager;
    }

    public void Connect(string url) {
      // Connect may only be called while disconnected. Status becomes Connecting after the open
      // coroutine is started.
      Assert.That(GetStatus() == eConnectionState.Disconnected);
      _webSocket = new WebSocket(new Uri(url));
      _asyncManager.StartCoroutine(_Connect());

      _status = eConnectionState.Connecting;
    }

    public eConnectionState GetStatus() {
      return _status;
    }

    private event Action OnConnect;
    private event Action OnDisconnect;
    private event Action<ServerDefinitions.NetworkMessage> OnMessage;

    public void AddConnectListener(Action action) {
      OnConnect += action;
    }

    public void AddDisconnectListener(Action action) {
      OnDisconnect += action;
    }

    public void AddMessageListener(Action<ServerDefinitions.NetworkMessage> action) {
      OnMessage += action;
    }

    public void SendMessage(byte[] msg) {
      _sendMessagesQueue.Enqueue(msg);
    }

    public void ForceDisconnect() {
      Disconnect();
    }

    public int GetSendedBytes() {
      return _sended;
    }

    public int GetReceivedBytes() {
      return _received;
    }

    private void InternalOnMessage(byte[] data) {
      ServerDefinitions.NetworkMessage networkMessage = _messageCodec.Decode(data);
      // A packed message holds several encoded messages concatenated, with Sizes giving each
      // length. For sizes [10, 6], bytes 0–9 decode first and bytes 10–15 next.
      if (networkMessage.MessageType == ServerDefinitions.MessageType.PackedMessage) {
        var receivedMsg = ((PackedMessage)networkMessage.Content).Message.ToByteArray();
        int pointer = 0;

        Google.Protobuf.Collections.RepeatedField<uint> sizes = ((PackedMessage)networkMessage.Content).Sizes;
        foreach (uint size in sizes) {
          ServerDefinitions.NetworkMessage subMsg = _messageCodec.Decode(receivedMsg, pointer, (int)size);
          _receivedMessagesQueue.Enqueue(subMsg);
          pointer += (int)size;
        }
      }
      else _receivedMessagesQueue.Enqueue(networkMessage);
    }

    private void InternalOnError() {
      _asyncManager.InvokeIntoMainThread(Disconnect);
    }

    private void InternalOnClose() {
      _asyncManager.InvokeIntoMainThread(Disconnect);
    }

    private void InternalOnOpen() {
      _asyncManager.InvokeIntoMainThread(() => {
        _status = eConnectionState.Connected;
        OnConnect?.Invoke();
      });
    }

    /// <summary>
    /// Error handling queues Disconnect twice. The second call finds Disconnected, fires nothing
    /// and only closes the socket again.
    /// </summary>
    public void Disconnect() {
      if (_status != eConnectionState.Disconnected) {
        _logManager.Log(LogType.Log, "Disconnected");
        OnDisconnect?.Invoke();
      }

      _status = eConnectionState.Disconnected;
      _webSocket?.Close();
    }

    public void Dispose() {
      Disconnect();

      ((IDisposable)_webSocket)?.Dispose();
    }

    public void Tick() {
      if (GetStatus() == eConnectionState.Connected) {
        if (_webSocket != null) {
          if (!string.IsNullOrEmpty(_webSocket.Error)) {
            _logManager.Log(LogType.Error, "Internal websocket error: " + _webSocket.Error);
            InternalOnError();
            InternalOnClose();
          }

          while (true) {
            var data = _webSocket.Recv();
            // Recv returns null or empty when no frame is left, so every waiting frame is handled
            // this tick. _received counts raw frame bytes, before unpacking.
            if (data == null || data.Length == 0) break;
            _received += data.Length;
            InternalOnMessage(data);
          }
        }

        // Received messages are dispatched before sends. Messages queued while disconnected stay
        // queued until a later connection, because Tick skips this block.
        ProcessReceivedMessageQueue();
        ProcessSendMessageQueue();
      }
    }

    public IEnumerator _Connect() {
      yield return _webSocket.Connect();

      // The error is read only after the connect attempt finishes. An error both disconnects and
      // closes.
      if (!string.IsNullOrEmpty(_webSocket.Error)) {
        _logManager.Log(LogType.Error, "Internal websocket error: " + _webSocket.Error);
        InternalOnError();
        InternalOnClose();
      }
      else InternalOnOpen();
    }

    private void ProcessSendMessageQueue() {
      while (_sendMessagesQueue.Count > 0) {
        byte[] bytes = _sendMessagesQueue.Dequeue();
        // Bytes dequeued after the status leaves Connected are dropped, neither sent nor counted.
        if (_status == eConnectionState.Connected) {
          _sended += bytes.Length;
 
          _webSocket.Send(bytes);
        }
      }
    }

    private void ProcessReceivedMessageQueue() {
      while (_receivedMessagesQueue.Count > 0) {
        ServerDefinitions.NetworkMessage networkMessage = _receivedMessagesQueue.Dequeue();
        OnMessage?.Invoke(networkMessage);
      }
    }
  }
}
