// Stand-in for DOTween (DG.Tweening): transform moves, rotations, shakes and delayed calls, run each frame by a hidden engine object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Only three eases exist here, and every ease but Linear runs as OutQuad.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad }
    /// <summary>
    /// In DOTween, WorldAxisAdd and LocalAxisAdd add to the current rotation. Here they make
    /// DOLocalRotate lerp the Euler angles straight to endValue.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>Takes its start value on its first frame, so SetRelative may follow its creation.</summary>
    public class Tweener
    {
        internal Transform target;
        internal Func<Vector3> get;
        internal Action<Vector3> set;
        internal Vector3 from, to, shake;
        internal bool angles, relative, started;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        TweenCallback onComplete;

        public Tweener SetEase(Ease e)
        {
            ease = e;
            return this;
        }

        public Tweener SetRelative(bool isRelative = true)
        {
            relative = isRelative;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>A tween whose target is destroyed is dropped without completing.</summary>
        internal bool Tick(float dt)
        {
            if (target is object && !target)
            {
                return false;
            }
            if (!started && set != null)
            {
                from = get();
                to = relative ? from + to : angles ? from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z)) : to;
            }
            started = true;
            elapsed += dt;
            float t = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
            if (set != null && shake != Vector3.zero)
            {
                float k = t < 1 ? 1 - t : 0;
                set(from + new Vector3(UnityEngine.Random.Range(-1f, 1f) * shake.x, UnityEngine.Random.Range(-1f, 1f) * shake.y, UnityEngine.Random.Range(-1f, 1f) * shake.z) * k);
            }
            else
            {
                set?.Invoke(Vector3.Lerp(from, to, ease == Ease.Linear ? t : t * (2 - t)));
            }
            if (t < 1)
            {
                return true;
            }
            onComplete?.Invoke();
            return false;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent inst;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener t)
        {
            if (!inst)
            {
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideInHierarchy };
                DontDestroyOnLoad(go);
                inst = go.AddComponent<DOTweenComponent>();
            }
            inst.tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (Tweener t in tweens.ToList())
            {
                try
                {
                    if (!t.Tick(Time.deltaTime))
                    {
                        tweens.Remove(t);
                    }
                }
                catch (Exception e)
                {
                    tweens.Remove(t);
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }

    public static class DOVirtual
    {
        public static Tweener DelayedCall(float delay, TweenCallback callback) => DOTweenComponent.Add(new Tweener { duration = delay }.OnComplete(callback));
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTweenComponent.Add(new Tweener { target = target, get = () => target.localPosition, set = v => target.localPosition = v, to = endValue, duration = duration });

        /// <summary>Fast mode turns each angle the short way round.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTweenComponent.Add(new Tweener { target = target, get = () => target.localEulerAngles, set = v => target.localEulerAngles = v, to = endValue, duration = duration, angles = mode == RotateMode.Fast });

        /// <summary>
        /// vibrato, randomness, snapping and fadeOut are ignored here. Each frame the position
        /// jumps to a new random offset within strength, and the offset shrinks linearly to zero;
        /// DOTween uses those arguments.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            DOTweenComponent.Add(new Tweener { target = target, get = () => target.localPosition, set = v => target.localPosition = v, shake = strength, duration = duration });

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            DOTweenComponent.Add(new Tweener { target = target, get = () => target.localEulerAngles, set = v => target.localEulerAngles = v, shake = strength, duration = duration });
    }
}
