// A small working replacement of DOTween, written from its callers: settings, sequence building, control.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		// -1 loops forever; each loop restarts from the start value.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tweener
		{
			return t.SetEase(ease, Tweener.DefaultOvershoot, 0);
		}

		public static T SetEase<T>(this T t, Ease ease, float overshoot, float period) where T : Tweener
		{
			t.ease = ease;
			t.overshoot = overshoot;
			t.period = period;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tweener
		{
			t.isRelative = isRelative;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Insert(s.duration, t);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			s.Insert(s.lastPosition, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.lastPosition = s.duration;
			s.duration += interval;
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.InsertCallback(s.duration, callback);
			return s;
		}

		// The prepended wait runs once before the sequence starts, not again on each of its loops.
		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			// DOTween instead adds the prepended interval to the sequence's duration and shifts
			// every item, so there it repeats on every loop.
			s.prepended += interval;
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			t.playing = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			t.playing = false;
			return t;
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			t.DoKill(complete);
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new WaitUntil(() => t.Done);
		}
	}
}
