/*
 * Makes a sprite light flicker and breathe. Every 0.2 s each color channel is set to its original
 * value times a random factor within ±2%, and alpha is also multiplied by the visibility set
 * through SetAlpha. Every second a one-second tween scales the sprite 1–2% above or below its
 * original size.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Helpers {
	public class LightSource : MonoBehaviour {
		private readonly float _ampl = 0.02f;
		private Color _original;
		private Vector3 _originalScale;
		private float _currentAlpha = 1f;
		private Timer _scaleTimer;
		private int _scaleSign = 1;
		private SpriteRenderer _spriteRenderer;
		private Timer _timer;

		private void Awake () {
			_timer = new Timer (0.2f, -1);
			_scaleTimer = new Timer (1f, -1);
			_spriteRenderer = this.GetComponent<SpriteRenderer> ();
			_original = _spriteRenderer.color;
			_originalScale = this.transform.localScale;
		}

		private void Update () {
			if (_timer.Tick ()) {
				_spriteRenderer.color = new Color (
					_original.r * Random.Range (1f - _ampl, 1f + _ampl),
					_original.g * Random.Range (1f - _ampl, 1f + _ampl),
					_original.b * Random.Range (1f - _ampl, 1f + _ampl),
					_original.a * Random.Range (1f - _ampl, 1f + _ampl) * _currentAlpha);
			}
			if (_scaleTimer.Tick ()) {
				// The sign flips after each tween, so sizes alternate around the original instead
				// of drifting. For example, 1.015 is followed by 0.988.
				this.transform.DOScale (_originalScale * (1f + Random.Range (0.01f, 0.02f) * _scaleSign), 1f);
				_scaleSign *= -1;
			}
		}

		public void SetAlpha (float visibilityValue) {
			_currentAlpha = visibilityValue;
		}
	}
}
