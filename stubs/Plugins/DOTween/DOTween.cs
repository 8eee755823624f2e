// Stand-in for DOTween (DG.Tweening): DOTween.To tweens a float from its getter's value to an end value over a duration,
// run each frame with Time.deltaTime by a hidden DontDestroyOnLoad object, with DOTween's default ease (OutQuad).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static DOTweenComponent _driver;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, FloatOptions>(duration);
            float tStart = 0;
            t._start = () => tStart = getter();
            t._apply = p => setter(tStart + (endValue - tStart) * p);
            Driver._tweens.Add(t);
            return t;
        }

        // Made on first use, on a hidden object kept across scenes.
        static DOTweenComponent Driver
        {
            get
            {
                if (_driver == null)
                {
                    GameObject g = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(g);
                    _driver = g.AddComponent<DOTweenComponent>();
                }
                return _driver;
            }
        }
    }

    public abstract class Tweener
    {
        internal Action _start;
        internal Action<float> _apply;
        readonly float _duration;
        float _elapsed = -1;
        internal Tweener(float aDuration) { _duration = aDuration; }

        // Returns false once the tween has finished (or its setter threw, as DOTween's safe mode kills it).
        internal bool Step(float aDelta)
        {
            try
            {
                if (_elapsed < 0) { _start(); _elapsed = 0; }
                _elapsed = Mathf.Min(_elapsed + aDelta, _duration);
                _apply(_duration <= 0 ? 1 : EaseManager.Evaluate(_elapsed, _duration));
            }
            catch (Exception e) { Debug.LogWarning("DOTween: tween killed, its target threw " + e.Message); return false; }
            return _elapsed < _duration;
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tweener> _tweens = new List<Tweener>();
        void Update()
        {
            foreach (Tweener t in _tweens.ToArray()) if (!t.Step(Time.deltaTime)) _tweens.Remove(t);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(float aDuration) : base(aDuration) { }
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        // Ease.OutQuad, DOTween's default ease.
        public static float Evaluate(float time, float duration) { float t = time / duration; return -t * (t - 2); }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}
