/*
 * A pooled text label placed on the game canvas over a world point. The pool's Reinitialize passes
 * the message and position on each spawn. Construct caches the canvas, the camera and the label's
 * own RectTransform, which positioning needs.
 */
using DG.Tweening;
using Game.Managers.CameraManager;
using Game.UI.GameCanvas;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.CriticalDamage
{
	public class UICriticalDamage : MonoBehaviour
	{
		private RectTransform _canvas;
		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		[SerializeField]
		private TextMeshProUGUI _text;

		public class Pool : MonoMemoryPool<string, Vector3, UICriticalDamage>
		{
			protected override void Reinitialize(string message, Vector3 worldPosition, UICriticalDamage item)
			{
				base.Reinitialize(message, worldPosition, item);
				item.Reinitialize(message, worldPosition);
			}
		}

		[Inject]
		public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas)
		{
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_mainCamera = mainCamera;
			_rectTransform = GetComponent<RectTransform>();
		}

		public RectTransform GetRectTransform()
		{
			return _rectTransform;
		}

		public void SetRelativePosition(Vector3 worldPosition)
		{
			Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(worldPosition);
			// Converts viewport coordinates (0 to 1) into offsets from the canvas centre. On a
			// 1920 by 1080 canvas, viewport (0.5, 0.5) gives (0, 0) and (1, 1) gives (960, 540).
			Vector2 canvasPosition = new Vector2(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
			_rectTransform.anchoredPosition = canvasPosition;
		}

		public void Reinitialize(string message, Vector3 worldPosition)
		{
			_text.text = message;
			SetRelativePosition(worldPosition);
		}
	}
}
