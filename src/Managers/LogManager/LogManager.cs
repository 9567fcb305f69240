/*
 * Writes the game's log lines to Unity's console at the level given.
 */
using UnityEngine;

namespace Game.Managers.LogManager
{
    public class LogManager
    {
        public void Log(LogType type, string message)
        {
            switch (type)
            {
                case LogType.Error:
                    Debug.LogError(message);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
    }
}
