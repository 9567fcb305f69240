/*
 * Wraps one IConnection and runs it on Unity's frame loop. Messages the connection delivers are
 * queued and, on each Tick, handed to the listeners registered for their message type. Messages
 * passed to SendMessage are queued and, on each LateTick, encoded and sent. Outgoing messages wait
 * until late in the frame, after other ticking code could add to the queue. Initialize must run
 * before connecting so that connect, disconnect and message callbacks reach this class. Every
 * state change is announced through a ConnectionStateChangedSignal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Helpers;
using UnityEngine;
using Zenject;

namespace Game.Managers.ConnectionManager {
  public class ConnectionManager : IInitializable, IDisposable, ITickable, ILateTickable {
    public enum EState {
      Disconnected,
      Connecting,
      Connected
    }

    private readonly IConnection _connection;
    private readonly ServerDefinitions.MessageCodec _messageCodec;
    private readonly SignalBus _signalBus;
    /// <summary>
    /// OnMessage fills this queue and Tick drains it. While dispatch is paused, messages pile up
    /// here and are handed out in arrival order once it resumes.
    /// </summary>
    private readonly Queue<ServerDefinitions.NetworkMessage> _inputQueue = new Queue<ServerDefinitions.NetworkMessage>();

    private readonly Dictionary<ServerDefinitions.MessageType, List<Action<ServerDefinitions.NetworkMessage>>>
      _messageListeners =
        new Dictionary<ServerDefinitions.MessageType, List<Action<ServerDefinitions.NetworkMessage>>>();

    private readonly Queue<ServerDefinitions.NetworkMessage> _outputQueue = new Queue<ServerDefinitions.NetworkMessage>();
    /// <summary>
    /// Dispatch iterates this copy of a type's listener list, so a listener may call ListenMessage
    /// or UnlistenMessage without breaking the loop over the list being changed.
    /// </summary>
    private readonly List<Action<ServerDefinitions.NetworkMessage>> _tmp = new List<Action<ServerDefinitions.NetworkMessage>>();
    private ServerInfo _currentServer;
    private bool _isInputQueuePaused;

    private EState _state;

    /// <summary>
    /// One buffer and coded stream are reused for every outgoing message instead of allocating per
    /// send.
    /// </summary>
    private MemoryStream _memoryStream;
    private Google.Protobuf.CodedOutputStream _codedOutputStream;

    public ConnectionManager(IConnection connection,
      ServerDefinitions.MessageCodec messageCodec, SignalBus signalBus) {
      _connection = connection;
      _messageCodec = messageCodec;
      _signalBus = signalBus;

      _memoryStream = new MemoryStream();
      _codedOutputStream = new Google.Protobuf.CodedOutputStream(_memoryStream);
    }

    public void Dispose() {
    }

    public void Initialize() {
      _connection.AddConnectListener(OnConnect);
      _connection.AddDisconnectListener(OnDisconnect);
      _connection.AddMessageListener(OnMessage);
    }

    public void LateTick() {
      ProcessOutputQueue();
    }

    public void Tick() {
      if (!_isInputQueuePaused) ProcessInputQueue();
    }

    public EState GetState() {
      return _state;
    }

    /// <summary>
    /// Passing true resumes dispatch and false pauses it. Incoming messages are still queued
    /// meanwhile.
    /// </summary>
    public void ToggleInputQueueProcessing(bool flag) {
      _isInputQueuePaused = !flag;
    }

    public void Connect(string url) {
      _connection.Connect(url);
      // Only Connecting is set here. Connected and Disconnected arrive later through the
      // connection's callbacks.
      _state = EState.Connecting;
      _signalBus.Fire(new ConnectionStateChangedSignal() { State = _state });
    }

    private void ProcessInputQueue() {
      while (_inputQueue.Count > 0) HandleMessage(_inputQueue.Dequeue());
    }

    private void HandleMessage(ServerDefinitions.NetworkMessage msg) {
      if (_messageListeners.ContainsKey(msg.MessageType)) {
        _tmp.Clear();
        _tmp.AddRange(_messageListeners[msg.MessageType]);

        // These three exception types are swallowed per listener, so the other listeners still
        // run. Any other exception escapes Tick. The current message is then already dequeued and
        // lost, and the rest of the queue waits for the next frame.
        foreach (Action<ServerDefinitions.NetworkMessage> action in _tmp)
          try {
            action?.Invoke(msg);
          }
          catch (MissingReferenceException) {
          }
          catch (NullReferenceException) {
          }
          catch (ZenjectException) {
          }
      }
    }

    private void ProcessOutputQueue() {
      if (_outputQueue.Count > 0) {
        while (_outputQueue.Count > 0) {
          // Clearing the stream stops the previous message's bytes from leaking into this
          // encoding.
          _memoryStream.SetLength(0);

          var networkMessage = _outputQueue.Dequeue();
          _connection.SendMessage(_messageCodec.Encode(networkMessage.MessageType, networkMessage.Content, _memoryStream, _codedOutputStream));
        }
      }
    }

    public void SendMessage(ServerDefinitions.NetworkMessage message) {
      _outputQueue.Enqueue(message);
    }

    private void OnMessage(ServerDefinitions.NetworkMessage obj) {
      _inputQueue.Enqueue(obj);
    }

    private void OnDisconnect() {
      _state = EState.Disconnected;
      _signalBus.Fire(new ConnectionStateChangedSignal() { State = _state });
    }

    private void OnConnect() {
      _state = EState.Connected;
      _signalBus.Fire(new ConnectionStateChangedSignal() { State = _state });
    }

    public void ListenMessage(ServerDefinitions.MessageType msgType, Action<ServerDefinitions.NetworkMessage> listener) {
      // Duplicates are not checked. A listener added twice is called twice per message, and each
      // UnlistenMessage removes one occurrence.
      if (!_messageListeners.ContainsKey(msgType)) _messageListeners.Add(msgType, new List<Action<ServerDefinitions.NetworkMessage>>(10));
      _messageListeners[msgType].Add(listener);
    }

    public void UnlistenMessage(ServerDefinitions.MessageType msgType, Action<ServerDefinitions.NetworkMessage> listener) {
      if (_messageListeners.ContainsKey(msgType)) _messageListeners[msgType].Remove(listener);
    }

    public void SetCurrentServer(ServerInfo server) {
      _currentServer = server;
    }

    public ServerInfo GetCurrentServer() {
      return _currentServer;
    }

    public void Disconnect() {
      // The state and signal update only when the connection reports the disconnect back through
      // OnDisconnect.
      _connection.ForceDisconnect();
    }

    public int GetSendedBytes() {
      return _connection.GetSendedBytes();
    }

    public int GetReceivedBytes() {
      return _connection.GetReceivedBytes();
    }
  }
}
