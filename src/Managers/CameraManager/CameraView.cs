/*
 * Holds a target orthographic size for a Unity camera and eases the camera toward it each frame,
 * or snaps to it when asked for an instant zoom.
 */
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class CameraView : MonoBehaviour, IDisposable
    {
        float _currentOrthoSize = 9.0f;
        Camera _camera;

        public void Dispose()
        {
            Destroy(gameObject);
        }

        void Awake()
        {
            _camera = gameObject.GetComponent<Camera>();
            // Zoom can run before Awake, so the stored target is applied here as well.
            _camera.orthographicSize = _currentOrthoSize;
        }

        public void Zoom(float value, float time)
        {
            _currentOrthoSize = value;

            // The time only selects an instant or an eased change; the easing speed itself is
            // fixed.
            if (time < 0.01f)
            {
                if (_camera != null)
                {
                    _camera.orthographicSize = _currentOrthoSize;
                }
            }
        }

        void Update()
        {
            if (Math.Abs(_camera.orthographicSize - _currentOrthoSize) > 0.01f)
            {
                // Moves deltaTime*5 of the remaining gap each frame, about 8% at 60 fps; the snap
                // within 0.02 ends the easing.
                _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, _currentOrthoSize, Time.deltaTime * 5);
                if (Math.Abs(_camera.orthographicSize - _currentOrthoSize) < 0.02f)
                {
                    _camera.orthographicSize = _currentOrthoSize;
                }
            }
        }

        public Camera GetUnityView()
        {
            return _camera;
        }
    }
}
