/*
 * Wraps the HUD camera's CameraView for other code and receives the screen-size notifications from
 * CameraManager.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class InterfaceCamera : IInitializable
    {
        readonly CameraView _cameraView;

        public InterfaceCamera(CameraView cameraView)
        {
            _cameraView = cameraView;
        }

        public CameraView GetView()
        {
            return _cameraView;
        }

        public void Initialize()
        {
        }

        internal void OnScreenSizeChanged()
        {

        }
    }
}
