/*
 * Controls post-processing volumes by a hash of their object names. Volumes are indexed in the
 * constructor, switched on or off by the quality level whenever settings change, and faded by
 * weight with DOTween. An unknown hash makes the calls do nothing or return null.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.SettingsManager;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;

namespace Game.Effects {
	public class PostProcessingManager : IDisposable {
		/// <summary>
		/// Animator.StringToHash is used here as a general string hash, so callers must hash volume
		/// names the same way.
		/// </summary>
		private readonly int _nightVolume = Animator.StringToHash("night");
		private readonly SettingsManager _settingsManager;
		private readonly SignalBus _signalBus;
		private readonly Dictionary<int, PostProcessVolume> _volumes = new Dictionary<int, PostProcessVolume> ();

		public PostProcessingManager (PostProcessVolume[] postProcessVolumes, SettingsManager settingsManager,
			SignalBus signalBus) {
			_settingsManager = settingsManager;
			_signalBus = signalBus;
			foreach (PostProcessVolume ppv in postProcessVolumes) {
				// Two volumes with the same name make Dictionary.Add throw.
				_volumes.Add (Animator.StringToHash (ppv.name), ppv);
			}

			_signalBus.Subscribe<SettingsUpdatedSignal> (OnSettingsUpdated);
			// Applied at once, so the volumes match the settings before any update signal arrives.
			OnSettingsUpdated ();
		}

		public void Dispose () {
			_signalBus.Unsubscribe<SettingsUpdatedSignal> (OnSettingsUpdated);
		}

		private void OnSettingsUpdated () {
			foreach (KeyValuePair<int, PostProcessVolume> pair in _volumes) {
				// The night volume keeps its enabled state whatever the quality. Every other
				// volume is on only while the quality level is above zero.
				if (pair.Key != _nightVolume) {
					pair.Value.enabled = _settingsManager.QualityLevel > 0;
				}
			}
		}

		public PostProcessVolume GetVolume (int hash) {
			if (_volumes.ContainsKey (hash)) {
				return _volumes[hash];
			}

			return null;
		}

		public void SetWeight (int hash, float weight) {
			if (_volumes.ContainsKey (hash)) {
				PostProcessVolume v = _volumes[hash];
				// Weight moves from its current value to the target over three seconds while the
				// call returns immediately.
				DOTween.To (() => v.weight, x => v.weight = x, weight, 3);
			}
		}

		public void Enable (int hash) {
			if (_volumes.ContainsKey (hash)) {
				PostProcessVolume v = _volumes[hash];
				// A one-second fade to full weight. The enabled flag is untouched, so a volume
				// switched off by quality stays off.
				DOTween.To (() => v.weight, x => v.weight = x, 1f, 1f);
			}
		}


		public void Disable (int hash) {
			if (_volumes.ContainsKey (hash)) {
				PostProcessVolume v = _volumes[hash];
				// A one-second fade to zero weight. The volume stays enabled.
				DOTween.To (() => v.weight, x => v.weight = x, 0f, 1f);
			}
		}
	}
}
