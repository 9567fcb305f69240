/*
 * Wraps the main CameraView and manages three zoom steps stored in PlayerPrefs under "_zoomMode":
 * 1 for orthographic size 7.5, 0 for 9.5 and -1 for 10.5. The constructor restores the saved step,
 * defaulting to 1, and applies it instantly. Each later step change eases over to its size and is
 * saved immediately.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public class MainCamera : IInitializable
    {
        readonly CameraView _cameraView;
        int _currentZoomMode;

        public MainCamera(CameraView cameraView)
        {
            _cameraView = cameraView;

            // Initialize _currentZoomMode
            _currentZoomMode = PlayerPrefs.GetInt("_zoomMode", 1);
            UpdateZoom(0);
        }

        public void Initialize()
        {
        }

        internal void OnScreenSizeChanged()
        {
        }

        public void Zoom(float value, float time)
        {
            _cameraView.Zoom(value, time);
        }

        public Camera GetView()
        {
            return _cameraView.GetUnityView();
        }

        public void StepZoomOut()
        {
            // Stops at -1; from step 0, one step out gives size 10.5.
            if (_currentZoomMode >= 0)
            {
                _currentZoomMode--;
            }
            UpdateZoom();
        }

        public bool CanZoomOut()
        {
            if (_currentZoomMode <= -1)
            {
                return false;
            }

            return true;
        }

        public void StepZoomIn()
        {
            // Stops at 1, the closest zoom.
            if (_currentZoomMode <= 0)
            {
                _currentZoomMode++;
            }
            UpdateZoom();
        }

        /// <summary>
        /// The default time of 1.0 eases the view, and the constructor passes 0 to snap. Any saved
        /// value above 0 maps to 7.5 and any below 0 to 10.5.
        /// </summary>
        void UpdateZoom(float time = 1.0f)
        {
            //Save to pref
            PlayerPrefs.SetInt("_zoomMode", _currentZoomMode);
            PlayerPrefs.Save();

            if (_currentZoomMode == 0)
            {
                _cameraView.Zoom(9.5f, time);
            }
            else if (_currentZoomMode > 0)
            {
                _cameraView.Zoom(7.5f, time);
            }
            else
            {
                _cameraView.Zoom(10.5f, time);
            }
        }


        public bool CanZoomIn()
        {
            return _currentZoomMode < 1;
        }
    }
}
