// Stand-in for DOTween (DG.Tweening): OutQuad tweens ticked each frame by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration;
        internal Action start;
        internal Action<float> apply;
        private TweenCallback _onComplete;
        private float _elapsed;
        private bool _started;

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        // Returns true once the end value is set and OnComplete has run.
        internal bool Tick(float deltaTime)
        {
            if (!_started)
            {
                _started = true;
                start();
            }
            _elapsed += deltaTime;
            var t = duration > 0f ? Math.Min(_elapsed / duration, 1f) : 1f;
            apply(t * (2f - t));
            if (t < 1f)
            {
                return false;
            }
            _onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        private static TweenRunner _runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        // The start value is read on the first tick; the last tick sets endValue exactly.
        internal static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var from = default(T);
            var tween = new Tweener { duration = duration };
            tween.start = () => from = getter();
            tween.apply = t => setter(t < 1f ? lerp(from, endValue, t) : endValue);
            if (_runner == null)
            {
                var building = Engine.BuildingAssets;
                Engine.BuildingAssets = false;
                // DOTween marks its [DOTween] object DontDestroyOnLoad, but this stub does not, so
                // loading a scene destroys the runner and every tween on it. A later To call then
                // makes a new runner.
                _runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
                Engine.BuildingAssets = building;
            }
            _runner.tweens.Add(tween);
            return tween;
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        private void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                bool done;
                try
                {
                    done = tween.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }
    }
}
