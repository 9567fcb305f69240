/*
 * Switches a CanvasScaler between three setups as the screen size changes. On screens smaller than
 * the minimum bounds or larger than the maximum bounds, it scales with screen size, uses the
 * crossed bound as the reference and matches height. Between the bounds it restores the scaler
 * settings captured in Awake. Update re-evaluates only when the width or height differs from the
 * cached values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Helpers {
	public class LowResolutionFitter : MonoBehaviour {
		public int MaxHeight = 1200;
		public int MaxWidth = 1600;
		public int MinHeight = 768;
		public int MinWidth = 1024;
		private int _cachedHeight;
		private int _cachedWidth;
		private CanvasScaler _canvasScaler;
		private float _defaultMatchWidthOrHeight;
		private Vector2 _defaultReferenceResolution;
		private CanvasScaler.ScaleMode _defaultScaleMode;
		private CanvasScaler.ScreenMatchMode _defaultScreenMatchMode;

		public void Awake () {
			_canvasScaler = GetComponent<CanvasScaler> ();
			// Without a CanvasScaler the component disables itself, so Update never runs.
			if (_canvasScaler == null) {
				enabled = false;
				return;
			}

			_defaultScaleMode = _canvasScaler.uiScaleMode;
			_defaultReferenceResolution = _canvasScaler.referenceResolution;
			_defaultScreenMatchMode = _canvasScaler.screenMatchMode;
			_defaultMatchWidthOrHeight = _canvasScaler.matchWidthOrHeight;
		}

		public void Update () {
			// The cached values start at zero, so the first Update always applies a mode on any
			// screen that has a size.
			if (_cachedWidth == Screen.width && _cachedHeight == Screen.height)
				return;
			_cachedWidth = Screen.width;
			_cachedHeight = Screen.height;
			UpdateScaleMode ();
		}

		public void UpdateScaleMode () {
			// The small-screen check comes first. A 900x1300 screen is narrower than the minimum
			// and taller than the maximum, so it gets the minimum reference.
			if (_cachedWidth < MinWidth || _cachedHeight < MinHeight) {
				_canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				_canvasScaler.referenceResolution = new Vector2 (MinWidth, MinHeight);
				_canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
				// A match of 1 means only height sets the scale. For example, a 700 px high screen
				// against the 768 reference gives about 0.91.
				_canvasScaler.matchWidthOrHeight = 1;
			} else if (_cachedWidth > MaxWidth || _cachedHeight > MaxHeight) {
				_canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				_canvasScaler.referenceResolution = new Vector2 (MaxWidth, MaxHeight);
				_canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
				_canvasScaler.matchWidthOrHeight = 1;
			} else {
				_canvasScaler.uiScaleMode = _defaultScaleMode;
				_canvasScaler.referenceResolution = _defaultReferenceResolution;
				_canvasScaler.screenMatchMode = _defaultScreenMatchMode;
				_canvasScaler.matchWidthOrHeight = _defaultMatchWidthOrHeight;
			}
		}
	}
}
