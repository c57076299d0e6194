// A small working replacement of DOTween, written from its callers: tweens, tweeners and sequences.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal const float Epsilon = 0.0001f;

		public object id;
		internal object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal TweenCallback onComplete;
		internal Sequence parent;
		internal bool active = true;
		internal bool playing = true;
		internal bool completed;
		double m_elapsed;

		internal Tween() { }

		internal int Loops { get { return loops < 0 ? -1 : Math.Max(1, loops); } }
		internal virtual float Wait { get { return delay; } }
		internal float FullDuration { get { return Wait + duration * Math.Max(1, loops); } }
		internal bool Done { get { return !active || completed; } }
		float Elapsed { get { return (float)m_elapsed; } }

		internal bool Stopped
		{
			get
			{
				for (Tween t = this; t != null; t = t.parent)
				{
					if (!t.active) return true;
				}
				return false;
			}
		}

		internal void Advance(float deltaTime)
		{
			m_elapsed += deltaTime;
			Goto((float)m_elapsed);
		}

		// Moves to the given time since this tween's own start, delay included.
		internal abstract void Goto(float time);
		// Puts the target back to its start value, for a sequence that restarts a loop.
		internal abstract void Rewind();

		// An endless tween completes at the end of the loop it is in.
		internal void Complete()
		{
			if (Done) return;
			// Unlike DOTween, whose Complete has no effect on a tween with infinite loops, this
			// stub turns the endless count into the loops begun so far, e.g. 2.5 s into 1 s loops
			// gives 3.
			if (loops < 0) loops = duration > 0 ? (int)Math.Floor((Math.Max(0, Elapsed - Wait) + Epsilon) / duration) + 1 : 1;
			Goto(FullDuration);
		}

		internal void DoKill(bool complete)
		{
			if (!active) return;
			if (complete) Complete();
			MarkKilled();
		}

		internal virtual void MarkKilled() { active = false; }

		internal void Finish()
		{
			completed = true;
			if (parent == null) active = false;
			if (onComplete != null) onComplete();
		}
	}

	public abstract class Tweener : Tween
	{
		internal const float DefaultOvershoot = 1.70158f;

		internal Ease ease = Ease.Unset;
		internal float overshoot = DefaultOvershoot;
		internal float period;
		internal bool isRelative;
		bool m_started;

		internal Tweener() { }

		internal abstract void Startup();
		internal abstract void Apply(float position);

		bool TargetDestroyed
		{
			get
			{
				var o = target as UnityEngine.Object;
				return DOTween.useSafeMode && !ReferenceEquals(o, null) && !o;
			}
		}

		float Eased(float t) { return EaseCurve.Evaluate(ease, t, overshoot, period); }

		internal override void Goto(float time)
		{
			if (time < delay - Epsilon || completed) return;
			if (TargetDestroyed)
			{
				MarkKilled();
				return;
			}
			if (!m_started)
			{
				m_started = true;
				Startup();
			}
			float t = Math.Max(0, time - delay);
			int n = Loops;
			if (n > 0 && t >= duration * n - Epsilon)
			{
				Apply(Eased(1));
				Finish();
				return;
			}
			float p = duration > 0 ? (t % duration) / duration : 1;
			Apply(Eased(p));
		}

		internal override void Rewind()
		{
			completed = false;
			if (m_started && !TargetDestroyed) Apply(Eased(0));
		}
	}

	public sealed class Sequence : Tween
	{
		internal sealed class Item
		{
			public float position;
			public Tween tween;
			public TweenCallback callback;
			public bool fired;
		}

		internal readonly List<Item> items = new List<Item>();
		internal float lastPosition;
		internal float prepended;
		int m_loop;

		internal Sequence() { }

		internal override float Wait { get { return delay + prepended; } }

		internal void Insert(float position, Tween t)
		{
			if (t == null || t == this || !t.active || t.parent != null) return;
			DOTween.Remove(t);
			t.parent = this;
			if (t.loops < 0) t.loops = 1;
			items.Add(new Item { position = position, tween = t });
			lastPosition = position;
			duration = Math.Max(duration, position + t.FullDuration);
		}

		internal void InsertCallback(float position, TweenCallback callback)
		{
			if (callback == null) return;
			items.Add(new Item { position = position, callback = callback });
			lastPosition = position;
			duration = Math.Max(duration, position);
		}

		internal override void Goto(float time)
		{
			if (time < Wait - Epsilon || Done) return;
			float t = Math.Max(0, time - Wait);
			int n = Loops;
			while (duration > 0 && (n < 0 || m_loop < n - 1) && t >= (m_loop + 1) * duration - Epsilon)
			{
				PlayTo(duration);
				if (Stopped) return;
				m_loop++;
				RewindItems();
			}
			if (n > 0 && t >= n * duration - Epsilon)
			{
				PlayTo(duration);
				if (Stopped) return;
				Finish();
				return;
			}
			PlayTo(t - m_loop * duration);
		}

		void PlayTo(float to)
		{
			for (int i = 0; i < items.Count; i++)
			{
				Item item = items[i];
				if (to < item.position - Epsilon) continue;
				if (item.callback != null)
				{
					if (item.fired) continue;
					item.fired = true;
					item.callback();
				}
				else if (!item.tween.Done)
				{
					item.tween.Goto(Math.Min(Math.Max(0, to - item.position), item.tween.FullDuration));
				}
				if (Stopped) return;
			}
		}

		void RewindItems()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item item = items[i];
				item.fired = false;
				if (item.tween != null && item.tween.active) item.tween.Rewind();
			}
		}

		internal override void Rewind()
		{
			completed = false;
			m_loop = 0;
			RewindItems();
		}

		internal override void MarkKilled()
		{
			active = false;
			foreach (Item item in items)
			{
				if (item.tween != null) item.tween.MarkKilled();
			}
		}
	}
}
