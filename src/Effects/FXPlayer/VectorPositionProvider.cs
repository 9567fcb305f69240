/*
 * Sources of position and rotation for effects: a fixed position captured at construction, or a
 * transform's live position or rotation read on each call, so an effect can follow a moving
 * object.
 */
using UnityEngine;

namespace Game.Effects.FXPlayer
{
    public class VectorPositionProvider : IPositionProvider
    {
        private readonly Vector3 _position;

        public VectorPositionProvider(Vector3 position)
        {
            _position = position;
        }

        public Vector3 GetPosition() => _position;
    }

    public class TransformPositionProvider : IPositionProvider
    {
        /// <summary>
        /// Once the transform is destroyed, reading its position throws in Unity.
        /// </summary>
        private readonly Transform _transform;
        
        public TransformPositionProvider(Transform transform)
        {
            _transform = transform;
        }

        public Vector3 GetPosition() => _transform.position;
    }

    public class TransformRotationProvider : IRotationProvider
    {
        private readonly Transform _transform;

        public TransformRotationProvider(Transform transform)
        {
            _transform = transform;
        }
        
        public Quaternion GetRotation() => _transform.rotation;
    }
}
