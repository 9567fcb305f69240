/*
 * Routes chat between the player and the server. Incoming chat messages are shown through the UI
 * chat message manager only when the chat setting is on. Outgoing text is trimmed and sorted by
 * prefix: "/cmd" becomes a cheat command carrying the mouse's world position, "/team" becomes a
 * team message, and anything else is sent as public chat if the chat setting allows.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager;
using Game.UI.UIChatMessage;
using Game.Effects;
using System;
using ServerDefinitions;
using UnityEngine;
using Zenject;
using Game.Managers.CameraManager;
using System.Linq;
using Game.Managers.InputManager;
using Game.Managers.SettingsManager;

namespace Game.Managers.ChatManager
{

    public class ChatManager : IInitializable, IDisposable
    {
        readonly ConnectionManager.ConnectionManager _connectionManager;
        readonly CameraManager.MainCamera _mainCamera;
        readonly SettingsManager.SettingsManager _settingsManager;
        readonly UIChatMessageManager _uiChatMessageManager;

        public ChatManager(ConnectionManager.ConnectionManager connectionManager, UIChatMessageManager uiChatMessageManager, MainCamera camera, SettingsManager.SettingsManager settingsManager)
        {
            _mainCamera = camera;
            _settingsManager = settingsManager;
            _connectionManager = connectionManager;
            _uiChatMessageManager = uiChatMessageManager;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ChatMessage, OnChatMessage);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.ChatMessage, OnChatMessage);
        }

        void OnChatMessage(NetworkMessage obj)
        {
            // With chat turned off, incoming messages are dropped, not queued.
            if (_settingsManager.Chat)
            {
                var content = (ChatMessage)obj.Content;
                _uiChatMessageManager.Show(content.Id, content.Message);
            }
        }

        public void SendTextMessage(string message)
        {
            // Converts the current mouse screen position to world space with the main camera; only
            // the /cmd branch uses it.
            var mousePos = _mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition);
            message = message.Trim();
            // Input that is only whitespace is dropped after trimming.
            if (message.Length > 0)
            {
                if (message.StartsWith("/cmd"))
                {
                    // A bare "/cmd" with no argument sends nothing. The command is every
                    // space-separated word after the first, so "/cmd spawn 3" sends "spawn 3";
                    // cheat commands are sent regardless of the chat setting.
                    if (message.Contains(" "))
                    {
                        _connectionManager.SendMessage(new NetworkMessage()
                        {
                            Content = new InputCheatMessage()
                            {
                                Command = string.Join(" ", message.Split(' ').Skip(1)),
                                X = mousePos.x,
                                Y = mousePos.y
                            },
                            MessageType = MessageType.InputCheatMessage
                        });
                    }
                } 
                else if (message.StartsWith("/team"))
                {
                    // The text after the first six characters is sent, so "/team hello" sends
                    // "hello"; like commands, team messages ignore the chat setting.
                    if (message.Contains(" "))
                    {
                        _connectionManager.SendMessage(new NetworkMessage()
                        {
                            Content = new TeamChatMessageInput()
                            {
                                Message = message.Substring(6)
                            },
                            MessageType = MessageType.TeamChatMessageInput
                        });
                    }
                } else
                {
                    // Public chat is sent only while the chat setting is on, matching the receive
                    // side.
                    if (_settingsManager.Chat)
                    {
                        _connectionManager.SendMessage(new NetworkMessage()
                        {
                            MessageType = MessageType.ChatMessageInput,
                            Content = new ChatMessageInput()
                            {
                                Message = message
                            }
                        });
                    }
                }
            }
        }
    }
}
