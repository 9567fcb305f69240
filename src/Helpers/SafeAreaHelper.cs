/*
 * Fits this RectTransform's anchors to the device safe area, expressed as fractions of the game
 * canvas pixel size. The anchors change only when ApplySafeArea is called.
 */
using UnityEngine;
using Game.UI.GameCanvas;
using Zenject;

namespace Game.Helpers {
	public class SafeAreaHelper : MonoBehaviour {
		private UIGameCanvas _canvas;
		private RectTransform _rectTransform;

		[Inject]
		public void Construct (UIGameCanvas canvas) {
			_canvas = canvas;
			_rectTransform = GetComponent<RectTransform> ();
		}

		private void Awake () { }

		/// <summary>
		/// For a 1080x2400 canvas with a safe area starting at y 80 and 2240 high, the anchors run
		/// from 0.033 to 0.967 in y and from 0 to 1 in x. Both the injected canvas and the
		/// RectTransform must be set before this call.
		/// </summary>
		public void ApplySafeArea () {
			Rect safeArea = Screen.safeArea;
			Vector2 anchorMin = safeArea.position;
			Vector2 anchorMax = safeArea.position + safeArea.size;
			anchorMin.x /= _canvas.GetCanvas ().pixelRect.width;
			anchorMin.y /= _canvas.GetCanvas ().pixelRect.height;
			anchorMax.x /= _canvas.GetCanvas ().pixelRect.width;
			anchorMax.y /= _canvas.GetCanvas ().pixelRect.height;
			_rectTransform.anchorMin = anchorMin;
			_rectTransform.anchorMax = anchorMax;
		}
	}
}
