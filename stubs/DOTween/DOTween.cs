// Stand-in for DOTween (DG.Tweening): move and scale tweens and sequences, run by the engine's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    /// <summary>
    /// Only Restart exists here; DOTween's LoopType also has Yoyo and Incremental.
    /// </summary>
    public enum LoopType { Restart }

    public class Tween {
        internal float _duration, _delay, _elapsed;
        internal int _loops = 1;
        internal TweenCallback _onComplete;
        internal Transform _target;
        internal Func<Action<float>> _begin;
        Action<float> _apply;

        internal virtual float Length => _duration;
        internal virtual void Apply(float time) {
            if (_apply == null) _apply = _begin();
            // Progress is applied linearly here, whereas DOTween eases tweens with OutQuad by
            // default.
            _apply(_duration <= 0 ? 1f : Math.Min(time / _duration, 1f));
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween {
        internal readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();
        internal override float Length => _items.Select(i => i.start + i.tween._delay + i.tween._duration).DefaultIfEmpty(0).Max();
        internal override void Apply(float time) {
            // A tween placed in a sequence plays once here and its OnComplete never fires, whereas
            // DOTween plays nested finite loops and calls their callbacks.
            foreach (var (start, tween) in _items)
                if (time >= start + tween._delay) tween.Apply(time - start - tween._delay);
        }
    }

    public static class DOTween {
        static readonly List<Tween> Active = new List<Tween>();

        static DOTween() {
            Engine.Frame += Update;
            Engine.OnReset += Active.Clear;
        }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween {
            Active.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) => Active.Remove(tween);

        static void Update() {
            foreach (Tween t in Active.ToList()) {
                if (!Active.Contains(t)) continue;
                if (t._target is object && t._target == null) { Active.Remove(t); continue; }
                t._elapsed += Time.deltaTime;
                float time = t._elapsed - t._delay, length = t.Length;
                if (time < 0) continue;
                if (t._loops >= 0 && time >= length * Math.Max(t._loops, 1)) {
                    t.Apply(length);
                    Active.Remove(t);
                    t._onComplete?.Invoke();
                }
                else t.Apply(length <= 0 ? length : time % length);
            }
        }
    }

    public static class ShortcutExtensions {
        static Tweener To(Transform target, float duration, Func<Action<float>> begin) =>
            DOTween.Add(new Tweener { _target = target, _duration = duration, _begin = begin });

        static Tweener Move(Transform t, float duration, Func<Vector3, Vector3> end) =>
            To(t, duration, () => { Vector3 from = t.position, to = end(from); return p => t.position = Vector3.Lerp(from, to, p); });

        static Tweener Scale(Transform t, float duration, Func<Vector3, Vector3> end) =>
            To(t, duration, () => { Vector3 from = t.localScale, to = end(from); return p => t.localScale = Vector3.Lerp(from, to, p); });

        public static Tweener DOMove(this Transform t, Vector3 to, float duration) => Move(t, duration, from => to);
        public static Tweener DOMoveX(this Transform t, float to, float duration) => Move(t, duration, from => new Vector3(to, from.y, from.z));
        public static Tweener DOMoveY(this Transform t, float to, float duration) => Move(t, duration, from => new Vector3(from.x, to, from.z));
        public static Tweener DOScale(this Transform t, Vector3 to, float duration) => Scale(t, duration, from => to);
        public static Tweener DOScale(this Transform t, float to, float duration) => Scale(t, duration, from => new Vector3(to, to, to));
        public static Tweener DOScaleX(this Transform t, float to, float duration) => Scale(t, duration, from => new Vector3(to, from.y, from.z));
        public static Tweener DOScaleY(this Transform t, float to, float duration) => Scale(t, duration, from => new Vector3(from.x, to, from.z));
    }

    public static class TweenSettingsExtensions {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t._delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t._loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t._onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => Insert(s, s.Length, t);
        public static Sequence Join(this Sequence s, Tween t) => Insert(s, s._items.Count == 0 ? 0 : s._items[s._items.Count - 1].start, t);

        static Sequence Insert(Sequence s, float start, Tween t) {
            DOTween.Remove(t);
            s._items.Add((start, t));
            return s;
        }
    }

    public static class TweenExtensions {
        /// <summary>
        /// Kill here only drops the tween and takes no complete flag, whereas DOTween's Kill can
        /// first jump the tween to its end.
        /// </summary>
        public static void Kill(this Tween t) {
            if (t != null) DOTween.Remove(t);
        }
    }
}
