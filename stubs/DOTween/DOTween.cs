// Replacement for DOTween (Demigiant): a small working tween engine driven by the player's frames.
// Tweens of a value (DOTween.To and the shortcuts), sequences (Append, Join, intervals), the eases the game
// names, loops (Restart, Yoyo, -1 for ever), ids and Kill, and the OnStart/OnComplete/OnKill/OnStepComplete
// callbacks. A finished tween leaves exactly its end value; a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum LoopType { Restart, Yoyo }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum PathType { Linear, CatmullRom }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum Ease
    {
        Linear, InBack, InCubic, InExpo, InOutBack, InOutSine, OutBack, OutBounce, OutCirc, OutCubic, OutQuad, OutQuart, OutQuint
    }

    public abstract class Tween
    {
        internal object id;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal TweenCallback onStepComplete;
        internal float elapsed;
        internal bool started;
        internal bool finished;
        internal bool killed;
        internal bool nested;
        internal UnityEngine.Object target;

        internal abstract float duration { get; }

        /// <summary>Sets the state at a time within one loop; forward is false on the way back of a yoyo.</summary>
        internal abstract void render(float loopTime, bool forward);

        internal virtual void begin() { }

        internal bool targetLost { get { return !ReferenceEquals(target, null) && target == null; } }

        /// <summary>Moves the tween to a total time; answers true when all its loops are done.</summary>
        internal bool goTo(float total)
        {
            if (!started)
            {
                started = true;
                begin();
                call(onStart);
            }
            float d = duration;
            if (d <= 0)
            {
                render(0, true);
                return loops >= 0;
            }
            int loop = (int)Math.Floor(total / d);
            int before = (int)Math.Floor(elapsed / d);
            elapsed = total;
            if (loops >= 0 && loop >= loops)
            {
                render(d, loopType != LoopType.Yoyo || loops % 2 == 1);
                for (int i = before; i < loops; i++) call(onStepComplete);
                return true;
            }
            for (int i = before; i < loop; i++) call(onStepComplete);
            bool forward = loopType != LoopType.Yoyo || loop % 2 == 0;
            render(total - loop * d, forward);
            return false;
        }

        internal static void call(TweenCallback c)
        {
            if (c != null) Player.guard(() => c());
        }

        internal float eased(float t) { return DOTween.evaluate(ease, duration <= 0 ? 1 : Math.Min(1f, t / duration)); }
    }

    public class Tweener : Tween
    {
        internal float length;
        internal Action startValue;
        internal Action<float> apply;

        internal override float duration { get { return length; } }

        internal override void begin() { if (startValue != null) startValue(); }

        internal override void render(float loopTime, bool forward)
        {
            float p = forward ? loopTime : length - loopTime;
            apply(eased(p));
        }
    }

    public sealed class Sequence : Tween
    {
        internal List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal float end;
        internal float lastStart;

        internal override float duration { get { return end; } }

        /// <summary>
        /// The sequence's own ease is not applied here, because time reaches the children
        /// unchanged, so SetEase on a Sequence has no effect. DOTween eases a sequence as a whole.
        /// </summary>
        internal override void render(float loopTime, bool forward)
        {
            float t = forward ? loopTime : end - loopTime;
            foreach (KeyValuePair<float, Tween> item in items.ToArray())
            {
                Tween child = item.Value;
                if (child.killed) continue;
                float local = t - item.Key;
                if (local < 0)
                {
                    if (child.started && child.elapsed > 0) { child.elapsed = 0; child.render(0, true); }
                    continue;
                }
                if (child.finished && local >= child.duration * Math.Max(1, child.loops)) continue;
                if (child.finished && local < child.elapsed) child.finished = false;
                if (local < child.elapsed) child.elapsed = 0;
                if (child.goTo(local) && !child.finished)
                {
                    child.finished = true;
                    call(child.onComplete);
                }
            }
        }
    }

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Ignores all its arguments in this stub; DOTween's Init sets recycling, safe mode and log
        /// behaviour from them.
        /// </summary>
        public static void Init(bool? recycleAllByDefault, bool? useSafeMode, LogBehaviour? logBehaviour) { }

        public static Sequence Sequence() { return add(new Sequence()); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0;
            return add(new Tweener
            {
                length = duration,
                startValue = () => start = getter(),
                apply = e => setter(e >= 1 ? endValue : start + (endValue - start) * e)
            });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return add(new Tweener
            {
                length = duration,
                startValue = () => start = getter(),
                apply = e => setter(e >= 1 ? endValue : (int)Math.Round(start + (endValue - start) * e))
            });
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return killWhere(t => Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId), complete);
        }

        public static int KillAll(bool complete = false)
        {
            return killWhere(t => true, complete);
        }

        static int killWhere(Func<Tween, bool> match, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !match(t)) continue;
                if (complete && t.loops >= 0) finish(t);
                kill(t);
                count++;
            }
            return count;
        }

        internal static T add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        static void finish(Tween t)
        {
            float total = t.duration * t.loops;
            t.goTo(total);
            Tween.call(t.onComplete);
        }

        static void kill(Tween t)
        {
            t.killed = true;
            tweens.Remove(t);
            Tween.call(t.onKill);
        }

        /// <summary>Called by the player once a frame.</summary>
        internal static void update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || t.nested) continue;
                if (t.targetLost || (t is Sequence && anyTargetLost((Sequence)t)))
                {
                    drop(t);
                    continue;
                }
                bool done;
                try
                {
                    done = t.goTo(t.elapsed + dt);
                }
                catch (Exception)
                {
                    drop(t);
                    continue;
                }
                if (done)
                {
                    Tween.call(t.onComplete);
                    if (!t.killed) kill(t);
                }
            }
        }

        // safe mode: a tween whose target or value is missing is killed without its callbacks
        static void drop(Tween t)
        {
            t.killed = true;
            tweens.Remove(t);
        }

        static bool anyTargetLost(Sequence s)
        {
            foreach (KeyValuePair<float, Tween> item in s.items)
            {
                if (item.Value.targetLost) return true;
            }
            return false;
        }

        internal static void clearAll() { tweens.Clear(); }

        internal static void nest(Tween t)
        {
            t.nested = true;
            tweens.Remove(t);
        }

        internal static float evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.InCubic: return t * t * t;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.InOutBack:
                    {
                        float s2 = s * 1.525f;
                        float u = t * 2;
                        if (u < 1) return 0.5f * (u * u * ((s2 + 1) * u - s2));
                        u -= 2;
                        return 0.5f * (u * u * ((s2 + 1) * u + s2) + 2);
                    }
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutCubic: { float u = t - 1; return u * u * u + 1; }
                case Ease.OutQuart: { float u = t - 1; return 1 - u * u * u * u; }
                case Ease.OutQuint: { float u = t - 1; return u * u * u * u * u + 1; }
                default: return -t * (t - 2);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { return insert(s, s.end, t); }
        public static Sequence Join(this Sequence s, Tween t) { return insert(s, s.lastStart, t); }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.end += interval; return s; }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            for (int i = 0; i < s.items.Count; i++) s.items[i] = new KeyValuePair<float, Tween>(s.items[i].Key + interval, s.items[i].Value);
            s.end += interval;
            s.lastStart += interval;
            return s;
        }

        static Sequence insert(Sequence s, float at, Tween t)
        {
            if (t == null) return s;
            DOTween.nest(t);
            s.items.Add(new KeyValuePair<float, Tween>(at, t));
            s.lastStart = at;
            s.end = Math.Max(s.end, at + t.duration * Math.Max(1, t.loops));
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener make(UnityEngine.Object target, float duration, Action start, Action<float> apply)
        {
            return DOTween.add(new Tweener { target = target, length = duration, startValue = start, apply = apply });
        }

        static float lerp(float a, float b, float e) { return e >= 1 ? b : a + (b - a) * e; }
        static Vector3 lerp(Vector3 a, Vector3 b, float e) { return new Vector3(lerp(a.x, b.x, e), lerp(a.y, b.y, e), lerp(a.z, b.z, e)); }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float a = 0;
            return make(target, duration, () => a = target.color.a, e => { Color c = target.color; c.a = lerp(a, endValue, e); target.color = c; });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float a = 0;
            return make(target, duration, () => a = target.color.a, e => { Color c = target.color; c.a = lerp(a, endValue, e); target.color = c; });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float a = 0;
            return make(target, duration, () => a = target.alpha, e => target.alpha = lerp(a, endValue, e));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float a = 0;
            return make(target, duration, () => a = target.volume, e => target.volume = lerp(a, endValue, e));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = Vector3.zero;
            return make(target, duration, () => a = target.localScale, e => target.localScale = lerp(a, endValue, e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// The snapping argument is ignored here, as in the other shortcuts that take it; in
        /// DOTween it rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 a = Vector3.zero;
            return make(target, duration, () => a = target.position, e => target.position = lerp(a, endValue, e));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float a = 0;
            return make(target, duration, () => a = target.position.x, e => { Vector3 p = target.position; p.x = lerp(a, endValue, e); target.position = p; });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float a = 0;
            return make(target, duration, () => a = target.position.y, e => { Vector3 p = target.position; p.y = lerp(a, endValue, e); target.position = p; });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float a = 0;
            return make(target, duration, () => a = target.anchoredPosition.y, e => { Vector2 p = target.anchoredPosition; p.y = lerp(a, endValue, e); target.anchoredPosition = p; });
        }

        /// <summary>Moves to the end point while jumping: the height follows numJumps arcs of jumpPower.</summary>
        public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector2 a = Vector2.zero;
            Tweener t = make(target, duration, () => a = target.anchoredPosition, null);
            t.apply = p => target.anchoredPosition = new Vector2(lerp(a.x, endValue.x, p), lerp(a.y, endValue.y, p) + jump(t, jumpPower, numJumps));
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 a = Vector3.zero;
            Tweener t = make(target, duration, () => a = target.localPosition, null);
            t.apply = p => { Vector3 v = lerp(a, endValue, p); v.y += jump(t, jumpPower, numJumps); target.localPosition = v; };
            t.ease = Ease.Linear;
            return t;
        }

        static float jump(Tweener t, float power, int jumps)
        {
            float loopTime = t.length <= 0 ? 1 : (t.elapsed % t.length) / t.length;
            if (t.loops >= 0 && t.elapsed >= t.length * t.loops) return 0;
            return power * (float)Math.Abs(Math.Sin(Math.PI * jumps * loopTime));
        }

        /// <summary>
        /// Fast wraps only the z angle the shorter way round: with z at 350 and an end of 10, the
        /// remainder of -340 by 360 is 20, so z runs to 370. x and y go straight to the end value.
        /// WorldAxisAdd adds to the local angles exactly like LocalAxisAdd, unlike DOTween, which
        /// rotates about world axes for it.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 a = Vector3.zero;
            Vector3 to = endValue;
            return make(target, duration, () =>
            {
                a = target.localEulerAngles;
                to = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd ? a + endValue : endValue;
                if (mode == RotateMode.Fast) to.z = a.z + (float)(Math.IEEERemainder(endValue.z - a.z, 360));
            }, e => target.localEulerAngles = lerp(a, to, e));
        }

        /// <summary>
        /// pathType, pathMode, resolution and gizmoColor are ignored: the path is always straight
        /// segments from the current local position through each point. In DOTween, CatmullRom
        /// gives a curve.
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3[] points = null;
            return make(target, duration, () => points = withStart(target.localPosition, path), e => target.localPosition = along(points, e));
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3[] points = null;
            return make(target, duration, () => points = withStart(target.position, path), e => target.position = along(points, e));
        }

        static Vector3[] withStart(Vector3 start, Vector3[] path)
        {
            Vector3[] points = new Vector3[path.Length + 1];
            points[0] = start;
            Array.Copy(path, 0, points, 1, path.Length);
            return points;
        }

        /// <summary>The point at a fraction of the path's length (the path runs at constant speed).</summary>
        static Vector3 along(Vector3[] points, float e)
        {
            if (e >= 1) return points[points.Length - 1];
            float total = 0;
            for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
            float wanted = total * Math.Max(0, e);
            for (int i = 1; i < points.Length; i++)
            {
                float seg = Vector3.Distance(points[i - 1], points[i]);
                if (wanted <= seg && seg > 0) return lerp(points[i - 1], points[i], wanted / seg);
                wanted -= seg;
            }
            return points[points.Length - 1];
        }
    }
}
