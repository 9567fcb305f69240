/*
 * Screen-space building cursor carrying close, build and build-and-enable buttons. UpdatePosition
 * projects a world point through the main camera into canvas coordinates relative to the cursor's
 * parent. Show, Hide and IsShowing toggle its GameObject.
 */
using TMPro;
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using Game.Managers.CameraManager;
using Game.UI.GameCanvas;

namespace Game.UI.BuildingCursor
{
	public class UIBuildingCursor : MonoBehaviour, IInitializable
	{
		public Button ButtonClose;
		public Button ButtonBuild;
		public Button ButtonBuildAndEnable;
		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		private RectTransform _canvas;

		[Inject]
		public void Construct(MainCamera mainCamera)
		{
			_mainCamera = mainCamera;
			// Positions are computed against the parent's size, so the cursor's parent serves as
			// its canvas.
			_canvas = transform.parent.GetComponent<RectTransform>();
			_rectTransform = transform.GetComponent<RectTransform>();
		}
		
		public void UpdatePosition(Vector2 position)
		{
			// Only x and y are passed in, so z is 0 when the point is projected.
			Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(position);
			Vector2 canvasPosition = new Vector2(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
			_rectTransform.anchoredPosition = canvasPosition;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Initialize()
		{

		}

		private void OnDestroy()
		{
		}

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}
	}
}
