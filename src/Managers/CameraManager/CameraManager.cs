/*
 * Watches the screen size each frame and notifies both the HUD and main camera wrappers when it
 * changes.
 */
using Zenject;
using UnityEngine;

namespace Game.Managers.CameraManager
{
    public class CameraManager : IInitializable, ITickable
    {
        readonly InterfaceCamera _hudCamera;
        readonly MainCamera _mainCamera;
        int _screenHeight;
        int _screenWidth;

        public CameraManager(
            InterfaceCamera hudCamera,
            MainCamera mainCamera)
        {
            _hudCamera = hudCamera;
            _mainCamera = mainCamera;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
            // The cached size starts at zero, so the first Tick with a real screen always notifies
            // both cameras once.
            if (_screenWidth != Screen.width || _screenHeight != Screen.height)
            {
                _hudCamera.OnScreenSizeChanged();
                _mainCamera.OnScreenSizeChanged();

                _screenWidth = Screen.width;
                _screenHeight = Screen.height;
            }
        }
    }
}
