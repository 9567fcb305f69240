/*
 * Points the connection canvas at the interface camera's Unity camera once injection supplies
 * both, so the canvas renders through that camera.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using Zenject;

namespace Game.UI.ConnectionCanvas
{
	public class UIConnectionCanvas : MonoBehaviour
	{
		private InterfaceCamera _camera;
		private Canvas _canvas;

		public void Awake()
		{
			
		}

		[Inject]
		public void Construct(InterfaceCamera interfaceCamera, Canvas canvas)
		{
			_camera = interfaceCamera;
			_canvas = canvas;
			_canvas.worldCamera = _camera.GetView().GetUnityView();
		}

		public void OnDestroy()
		{
		}
	}
}
