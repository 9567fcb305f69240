/*
 * A pooled particle effect that places itself using the providers in its spawn settings and
 * follows them every LateUpdate. Play restarts every child particle system. With UseTimeout,
 * emission stops once the countdown crosses zero, and particles already emitted live out their
 * lifetime. IsPlaying stays true for the first 15 frames and until a particle appears; after that
 * it is true only while particles remain, so a caller can decide when to despawn.
 */
using Game.Helpers;
using UnityEngine;
using System.Linq;

namespace Game.Effects.FXPlayer
{
    public class FXPlayable : MonoBehaviour, ICustomPrefabPoolable<FXPlayable.Settings>
    {
        /// <summary>
        /// The settings are held by reference, and Timeout is decremented in place, so an instance
        /// reused across spawns carries the time already consumed.
        /// </summary>
        public class Settings
        {
            public GameObject Prefab;
            public IPositionProvider PositionProvider;
            public IRotationProvider RotationProvider;
            public float Timeout;
            public bool UseTimeout;
        }

        /// <summary>
        /// The grace period, in LateUpdate frames after Play, before an empty effect counts as
        /// finished.
        /// </summary>
        const int SkipFrames = 15;
        private int _currentFrame;
        private Settings _currentSettings;
        private bool _isParticlesCreated;
        private ParticleSystem[] _particleSystems;

        /// <summary>
        /// Applied only in LateUpdate, after the provided rotation, so the offset is in that
        /// rotation's local axes.
        /// </summary>
        public Vector3 RotationOffset;

        /// <summary>
        /// Valid only after OnSpawn, because _currentSettings is null before the first spawn.
        /// </summary>
        public GameObject GetPrefab()
        {
            return _currentSettings.Prefab;
        }

        public void OnSpawn(Settings param)
        {
            _currentSettings = param;
            // Snaps into place immediately instead of waiting for LateUpdate. A position provider
            // is required, while the rotation provider may be null.
            transform.position = _currentSettings.PositionProvider.GetPosition();
            if (_currentSettings.RotationProvider != null)
            {
                transform.rotation = _currentSettings.RotationProvider.GetRotation();
            }
        }

        public void OnDespawn()
        {
            
        }

        public void Awake()
        {
            // Child particle systems are captured once, so systems added later are not controlled.
            _particleSystems = GetComponentsInChildren<ParticleSystem>();
        }

        /// <summary>
        /// Resets the frame counter and the particle flag, so the IsPlaying grace period starts
        /// over.
        /// </summary>
        public void Play()
        {
            _isParticlesCreated = false;
            _currentFrame = 0;
            foreach (var particleSystem in _particleSystems)
            {
                // Clear(true) removes particles left over from an earlier use, including those of
                // child systems.
                particleSystem.Clear(true);
                var emission = particleSystem.emission;
                emission.enabled = true;
                particleSystem.Play(true);
            }
        }

        public void Stop()
        {
            foreach (var particleSystem in _particleSystems)
            {
                particleSystem.Stop(true);
            }
        }

        /// <summary>
        /// The loop returns on its first element, so only the first particle system's state is
        /// reported. With no systems the result is false.
        /// </summary>
        public bool IsEmissionEnabled()
        {
            foreach (var particleSystem in _particleSystems)
            {
                return particleSystem.emission.enabled && particleSystem.isPlaying;
            }
            return false;
        }

        public bool IsPlaying()
        {
            // For example, at frame 10 after Play the result is true regardless. At frame 20, once
            // particles were seen and the count is 0, it is false.
            if (_currentFrame < SkipFrames || _isParticlesCreated == false) return true;
            var sum = _particleSystems.Sum(x => x.particleCount);
            return sum > 0;
        }
        
        private void LateUpdate()
        {
            if (_currentSettings != null)
            {
                transform.position = _currentSettings.PositionProvider.GetPosition();
                if (_currentSettings.RotationProvider != null)
                {
                    transform.rotation = _currentSettings.RotationProvider.GetRotation() * Quaternion.Euler(RotationOffset);
                }

                if (_currentSettings.UseTimeout)
                {
                    // Keeping the value from before the subtraction makes emission switch off
                    // exactly once, on the frame the timeout crosses zero. A timeout that starts
                    // at zero or below never does.
                    var time = _currentSettings.Timeout;
                    _currentSettings.Timeout -= Time.deltaTime;
                    if (time > 0 && _currentSettings.Timeout <= 0)
                    {
                        foreach (var particleSystem in _particleSystems)
                        {
                            var emission = particleSystem.emission;
                            emission.enabled = false;
                        }
                    }
                }

                // The counter stops at SkipFrames. It advances only while settings are set, that
                // is, after the first spawn.
                if (_currentFrame < SkipFrames) _currentFrame++;

                // Once any system holds a particle, the flag stays set until the next Play.
                if (_isParticlesCreated == false)
                {
                    foreach (var particleSystem in _particleSystems)
                    {
                        if (particleSystem.particleCount > 0)
                        {
                            _isParticlesCreated = true;
                            break;
                        }
                    }
                }
            }
        }
    }
}
