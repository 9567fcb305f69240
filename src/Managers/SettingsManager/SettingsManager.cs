/*
 * The player's settings, kept in PlayerPrefs. Every change is saved and announced through a
 * SettingsUpdatedSignal.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.SettingsManager
{
    /// <summary>
    /// Carries no data; listeners read the settings they need again.
    /// </summary>
    public class SettingsUpdatedSignal
    {
    }

    public class SettingsManager
    {
        private readonly SignalBus _signalBus;

        public SettingsManager(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public int QualityLevel
        {
            // Quality level defaults to 1 when nothing is stored.
            get => PlayerPrefs.GetInt("QualityLevel", 1);
            set => Save("QualityLevel", value);
        }

        public bool CameraMovement
        {
            // Flags are stored as 1 or 0 and default to true. Any stored value other than 1 reads
            // as false.
            get => PlayerPrefs.GetInt("CameraMovement", 1) == 1;
            set => Save("CameraMovement", value ? 1 : 0);
        }

        public bool CameraShake
        {
            get => PlayerPrefs.GetInt("CameraShake", 1) == 1;
            set => Save("CameraShake", value ? 1 : 0);
        }

        public bool Chat
        {
            get => PlayerPrefs.GetInt("Chat", 1) == 1;
            set => Save("Chat", value ? 1 : 0);
        }

        /// <summary>
        /// Each set writes the value, flushes PlayerPrefs to storage and fires the signal, even
        /// when the value has not changed.
        /// </summary>
        private void Save(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
            _signalBus.Fire(new SettingsUpdatedSignal());
        }
    }
}
