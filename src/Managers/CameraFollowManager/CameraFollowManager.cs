/*
 * Positions the main camera on the local player every late tick, once a player entity exists. The
 * camera sits ten units back along z from the player and is optionally pushed toward the look
 * direction when camera movement is enabled. A decaying random shake offset, started by Shake, is
 * added on top.
 */
using System;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager;
using Game.Managers.InputManager;
using Game.Managers.SettingsManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraFollowManager
{
    public class CameraFollowManager : ILateTickable
    {
        private readonly MainCamera _camera;
        private readonly EntityManager.EntityManager _entityManager;
        private readonly IInputManager _inputManager;
        private readonly float _maxOffset;
        private readonly SettingsManager.SettingsManager _settingsManager;
        private Vector3 _shakeOffset;

        public CameraFollowManager(EntityManager.EntityManager entityManager, MainCamera camera,
            IInputManager inputManager, float maxOffset, SettingsManager.SettingsManager settingsManager)
        {
            _entityManager = entityManager;
            _camera = camera;
            _inputManager = inputManager;
            _maxOffset = maxOffset;
            _settingsManager = settingsManager;
        }

        public void LateTick()
        {
            if (_entityManager.PlayerEntity != null)
            {
                // Each frame the shake keeps its magnitude, scaled by a random point inside the
                // unit circle and by 1 - 2*deltaTime, so it both jitters and fades; at 60 fps a
                // length-1 offset shrinks to at most about 0.97.
                if (_shakeOffset.sqrMagnitude > 0)
                {
                    _shakeOffset = _shakeOffset.magnitude * UnityEngine.Random.insideUnitCircle *
                                   (1 - Time.deltaTime * 2);
                }

                if (_settingsManager.CameraMovement)
                {
                    // The look offset is a tenth of the look direction, capped at MaxOffset: a
                    // direction of (50, 0) gives 5, capped to 3 with the installer's default.
                    _camera.GetView().transform.position = RoundCameraCoords(
                        _entityManager.PlayerEntity.GetTransform().position + Vector3.back * 10 +
                        Vector3.ClampMagnitude(_inputManager.GetLookDirection() * 0.1f, _maxOffset) + _shakeOffset);
                }
                else
                {
                    _camera.GetView().transform.position = RoundCameraCoords(
                        _entityManager.PlayerEntity.GetTransform().position + Vector3.back * 10 + _shakeOffset);
                }
            }
        }

        private Vector3 RoundCameraCoords(Vector3 vector3)
        {
            // Only x and y are rounded, to two decimals, so 1.23456 becomes 1.23.
            vector3.x = (float)Math.Round(vector3.x, 2);
            vector3.y = (float)Math.Round(vector3.y, 2);
            return vector3;
        }

        public void Shake()
        {
            if (_settingsManager.CameraShake)
            {
                _shakeOffset = UnityEngine.Random.insideUnitCircle * (Vector2)Vector3.one;
            }
        }
    }
}
