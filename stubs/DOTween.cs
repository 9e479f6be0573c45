// Stand-in for DOTween (DG.Tweening): a small working tween library. A tween takes its start value
// when it starts, moves the value over its duration in scaled time, then calls OnComplete.
// Completing on kill sets end values and calls OnComplete, but skips a sequence's callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<T>();
	public delegate void DOSetter<T>(T value);

	public enum Ease
	{
		OutQuad,
		Linear,
		OutBack,
		InBack,
		OutCirc
	}

	public enum LoopType
	{
		Restart
	}

	public class Tween
	{
		internal object target;
		internal float duration, delay, elapsed;
		internal bool loopsForever, started, done, killed;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal Func<Action<float>> begin;
		Action<float> apply;

		// Moves to the tween's own time t; true once complete.
		internal virtual bool Goto(float t)
		{
			if (done || t < delay)
				return done;
			if (!started)
			{
				started = true;
				apply = begin();
			}
			t -= delay;
			if (loopsForever || t < duration)
			{
				apply(Eased(duration > 0 ? t % duration / duration : 1));
				return false;
			}
			Finish();
			return true;
		}

		internal virtual void Finish()
		{
			if (done)
				return;
			done = true;
			if (!started)
				apply = begin();
			apply(1);
			onComplete?.Invoke();
		}

		float Eased(float k)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.Linear: return k;
				case Ease.OutBack: k -= 1; return k * k * ((s + 1) * k + s) + 1;
				case Ease.InBack: return k * k * ((s + 1) * k - s);
				case Ease.OutCirc: k -= 1; return (float)Math.Sqrt(1 - k * k);
				default: return k * (2 - k);
			}
		}

		public void Kill()
		{
			killed = true;
		}
	}

	public class Sequence : Tween
	{
		readonly List<(float at, Tween tween, TweenCallback callback)> steps = new List<(float, Tween, TweenCallback)>();
		float reached = -1;

		public Sequence Append(Tween tween)
		{
			DOTween.tweens.Remove(tween);
			steps.Add((duration, tween, null));
			duration += tween.delay + tween.duration;
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			steps.Add((duration, null, callback));
			return this;
		}

		internal override bool Goto(float t)
		{
			foreach (var step in steps)
			{
				if (done || t < step.at)
					break;
				if (step.tween != null)
					step.tween.Goto(t - step.at);
				else if (reached < step.at)
					step.callback();
			}
			reached = t;
			if (!done && t >= duration)
				Finish();
			return done;
		}

		internal override void Finish()
		{
			if (done)
				return;
			done = true;
			foreach (var step in steps)
				step.tween?.Finish();
			onComplete?.Invoke();
		}
	}

	public static class DOTween
	{
		internal static List<Tween> tweens = new List<Tween>();

		internal static T Add<T>(T tween, object target, float duration, Func<Action<float>> begin) where T : Tween
		{
			tween.target = target;
			tween.duration = duration;
			tween.begin = begin;
			tweens.Add(tween);
			return tween;
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tween tween in tweens.ToArray())
				if (!tween.killed && !tween.done)
				{
					tween.elapsed += deltaTime;
					tween.Goto(tween.elapsed);
				}
			tweens.RemoveAll(tween => tween.killed || tween.done);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence(), null, 0, null);
		}

		public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new Tween(), null, duration, () =>
			{
				float start = getter();
				return k => setter(start + (endValue - start) * k);
			});
		}

		public static void Kill(object target)
		{
			foreach (Tween tween in tweens)
				if (tween.target == target)
					tween.killed = true;
		}

		// Tweens made while the old ones complete survive the kill.
		public static void KillAll(bool complete = false)
		{
			List<Tween> old = tweens;
			tweens = new List<Tween>();
			foreach (Tween tween in old)
			{
				if (complete && !tween.killed)
					tween.Finish();
				tween.killed = true;
			}
		}
	}

	public static class TweenExtensions
	{
		public static T SetEase<T>(this T tween, Ease ease) where T : Tween
		{
			tween.ease = ease;
			return tween;
		}

		public static T SetDelay<T>(this T tween, float delay) where T : Tween
		{
			tween.delay = delay;
			return tween;
		}

		public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
		{
			// Here only a negative count loops, forever. Any other count and the loop type are
			// ignored, so the tween plays once, unlike DOTween, which repeats it that many times.
			tween.loopsForever = loops < 0;
			return tween;
		}

		public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
		{
			tween.onComplete = action;
			return tween;
		}

		public static void DOKill(this Component target)
		{
			DOTween.Kill(target);
		}

		static Tween Float(Component target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			Tween tween = DOTween.To(getter, setter, endValue, duration);
			tween.target = target;
			return tween;
		}

		static Tween Vector(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tween(), target, duration, () =>
			{
				Vector3 start = getter();
				return k => setter(start + (endValue - start) * k);
			});
		}

		public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
		{
			return Vector(t, () => t.position, v => t.position = v, endValue, duration);
		}

		public static Tween DOMoveX(this Transform t, float endValue, float duration)
		{
			return Float(t, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration);
		}

		public static Tween DOMoveY(this Transform t, float endValue, float duration)
		{
			return Float(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);
		}

		public static Tween DOLocalMoveY(this Transform t, float endValue, float duration)
		{
			return Float(t, () => t.localPosition.y, y => t.localPosition.y = y, endValue, duration);
		}

		public static Tween DOScale(this Transform t, float endValue, float duration)
		{
			return t.DOScale(Vector3.one * endValue, duration);
		}

		public static Tween DOScale(this Transform t, Vector3 endValue, float duration)
		{
			return Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration);
		}

		public static Tween DOAnchorPosY(this RectTransform t, float endValue, float duration)
		{
			return Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition.y = y, endValue, duration);
		}

		public static Tween DOFade(this Image image, float endValue, float duration)
		{
			return Float(image, () => image.color.a, a => image.color.a = a, endValue, duration);
		}

		public static Tween DOFade(this CanvasGroup group, float endValue, float duration)
		{
			return Float(group, () => group.alpha, a => group.alpha = a, endValue, duration);
		}

		// Shakes less and less, and ends where it started.
		public static Tween DOShakePosition(this Camera camera, float duration, float strength, int vibrato, float randomness, bool snapping)
		{
			// vibrato, randomness and snapping are ignored here, unlike DOTween, which uses them
			// to shape the shake.
			Transform t = camera.transform;
			return DOTween.Add(new Tween(), t, duration, () =>
			{
				Vector3 start = t.position;
				return k => t.position = start + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1 - k));
			});
		}
	}
}
