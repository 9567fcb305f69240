/*
 * Plays pooled effects: Play spawns the effect prefab at the index given with its settings and
 * starts it, and each Tick despawns the effects that have finished playing.
 */
using System.Collections.Generic;
using Game.Helpers;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXPlayer
{
    public interface IPositionProvider
    {
        Vector3 GetPosition();
    }

    public interface IRotationProvider
    {
        Quaternion GetRotation();
    }

    /// <summary>
    /// Tracks every playable it spawns in _playing, so Tick can return finished ones to the shared
    /// pool.
    /// </summary>
    public class FXPlayer : IInitializable, ITickable
    {
        private readonly CustomPrefabPool<FXPlayable.Settings, FXPlayable> _pool;
        private readonly GameObject[] _prefabs;
        private readonly List<FXPlayable> _playing = new List<FXPlayable>();

        public FXPlayer(CustomPrefabPool<FXPlayable.Settings, FXPlayable> pool, GameObject[] prefabs)
        {
            _pool = pool;
            _prefabs = prefabs;
        }

        public void Initialize()
        {
            // Each prefab is warmed up once at initialization, before any Play call.
            foreach (var prefab in _prefabs) _pool.WarmUp(prefab);
        }

        /// <summary>
        /// The index selects from the prefab array, so an out-of-range index throws
        /// IndexOutOfRangeException. A timeout of 0 or less sets UseTimeout to false.
        /// </summary>
        public FXPlayable Play(int index, IPositionProvider position, IRotationProvider rotation = null, float timeout = 0)
        {
            var prefab = _prefabs[index];
            var playable = _pool.Spawn(prefab, new FXPlayable.Settings()
            {
                Prefab = prefab, PositionProvider = position, RotationProvider = rotation, Timeout = timeout, UseTimeout = timeout > 0
            });
            playable.Play();
            _playing.Add(playable);
            return playable;
        }

        public void Tick()
        {
            // The loop walks backwards so that RemoveAt does not shift an unvisited entry into the
            // current index and skip it.
            for (var i = _playing.Count - 1; i >= 0; i--)
            {
                if (_playing[i].IsPlaying()) continue;
                _pool.Despawn(_playing[i]);
                _playing.RemoveAt(i);
            }
        }
    }

    public class FXPlayerInstaller : Installer<FXPlayerInstaller>
    {
        [Inject] public Transform Parent;
        [Inject] public GameObject[] Prefabs;

        public override void InstallBindings()
        {
            // The pool uses MemoryPoolSettings(1) and the injected Parent. The pool and the prefab
            // array are bound only for injection into FXPlayer.
            Container.BindInstance(new CustomPrefabPool<FXPlayable.Settings, FXPlayable>(Container, new MemoryPoolSettings(1), Parent)).WhenInjectedInto<FXPlayer>();
            Container.BindInstance(Prefabs).WhenInjectedInto<FXPlayer>();
            Container.BindInterfacesAndSelfTo<FXPlayer>().AsSingle();
        }
    }
}
