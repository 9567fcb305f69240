// Stand-in for the Unity engine (UnityEngine): cameras, textures, canvases, sprites, particles and animators.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Orthographic only: projections use the transform and orthographicSize, aspect comes from Screen.
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>
        /// Returns the first enabled camera in the scene, whatever its tag; Unity's Camera.main is
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>
        /// Does nothing here, so nothing is drawn into targetTexture; Unity renders the camera's
        /// view when this is called.
        /// </summary>
        public void Render()
        {
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            // Always makes a new, empty texture of the given size, and ignores depth and format;
            // Unity may hand back a pooled texture instead.
            return new RenderTexture { width = width, height = height };
        }

        // A released texture is destroyed, so it compares equal to null.
        public static void ReleaseTemporary(RenderTexture temp)
        {
            Destroy(temp);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;

        /// <summary>
        /// Always the full screen in pixels, whatever worldCamera is set to; in Unity the rect
        /// depends on the canvas's render mode and camera.
        /// </summary>
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    // Stepped by Engine.Step: emits rateOverTime particles a second while playing, each living startLifetime
    // seconds; playing ends after duration unless looping. isPlaying holds while playing or particles live.
    public sealed class ParticleSystem : Component
    {
        internal float duration = 5f;
        internal bool loop = true;
        internal float lifetime = 5f;
        internal float rate = 10f;
        internal bool emit = true;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _time;
        [NonSerialized] private float _pending;
        [NonSerialized] private List<float> _particles = new List<float>();

        public struct MainModule
        {
            internal ParticleSystem system;

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public bool loop
            {
                get { return system.loop; }
                set { system.loop = value; }
            }

            public float startLifetime
            {
                get { return system.lifetime; }
                set { system.lifetime = value; }
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emit; }
                set { system.emit = value; }
            }

            public float rateOverTime
            {
                get { return system.rate; }
                set { system.rate = value; }
            }
        }

        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };
        public bool isPlaying => _playing || _particles.Count > 0;
        public int particleCount => _particles.Count;

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? go.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren).Where(s => !s._playing))
            {
                s._playing = true;
                s._time = 0f;
                s._pending = 0f;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
            {
                s._playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
            {
                s._particles.Clear();
            }
        }

        internal void Simulate(float deltaTime)
        {
            for (var i = _particles.Count - 1; i >= 0; i--)
            {
                if ((_particles[i] -= deltaTime) <= 0f)
                {
                    _particles.RemoveAt(i);
                }
            }
            if (!_playing)
            {
                return;
            }
            var emitting = loop ? deltaTime : Math.Max(0f, Math.Min(deltaTime, duration - _time));
            _time += deltaTime;
            if (emit)
            {
                for (_pending += rate * emitting; _pending >= 1f; _pending--)
                {
                    _particles.Add(lifetime);
                }
            }
            if (!loop && _time >= duration)
            {
                _playing = false;
            }
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        // FNV-1a over the characters: the same name always gives the same hash.
        public static int StringToHash(string name)
        {
            var hash = 2166136261u;
            foreach (var c in name)
            {
                hash = (hash ^ c) * 16777619u;
            }
            return (int)hash;
        }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}

namespace UnityEngine.U2D
{
    // GetSprite returns a blank sprite named as asked.
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}
