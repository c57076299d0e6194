// A small working replacement of DOTween, written from its callers: the tween list and its driver.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static bool useSafeMode = true;

		static readonly List<Tween> s_tweens = new List<Tween>();
		static DOTweenComponent s_driver;

		public static Sequence Sequence()
		{
			var s = new Sequence();
			Add(s);
			return s;
		}

		// Kills the playing tweens (not those inside a sequence) whose id or target is the given
		// object; completing them first, newest first, when asked.
		public static void Kill(object targetOrId, bool complete = false)
		{
			CheckWorld();
			List<Tween> found = Find(targetOrId);
			for (int i = found.Count - 1; i >= 0; i--) found[i].DoKill(complete);
			s_tweens.RemoveAll(t => !t.active);
		}

		public static void KillAll()
		{
			foreach (Tween t in s_tweens) t.MarkKilled();
			s_tweens.Clear();
		}

		public static void Pause(object targetOrId)
		{
			CheckWorld();
			foreach (Tween t in Find(targetOrId)) t.playing = false;
		}

		static List<Tween> Find(object targetOrId)
		{
			var found = new List<Tween>();
			if (targetOrId == null) return found;
			foreach (Tween t in s_tweens)
			{
				if (t.active && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) found.Add(t);
			}
			return found;
		}

		internal static void Add(Tween t)
		{
			CheckWorld();
			if (ReferenceEquals(s_driver, null))
			{
				var go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				s_driver = go.AddComponent<DOTweenComponent>();
			}
			s_tweens.Add(t);
		}

		internal static void Remove(Tween t)
		{
			s_tweens.Remove(t);
		}

		// The engine's world was reset: the driver went with it, and so do the old world's tweens.
		static void CheckWorld()
		{
			if (ReferenceEquals(s_driver, null) || s_driver != null) return;
			s_driver = null;
			KillAll();
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tween t in s_tweens.ToArray())
			{
				if (t.active && t.playing) t.Advance(deltaTime);
			}
			s_tweens.RemoveAll(t => !t.active);
		}
	}
}

namespace DG.Tweening.Core
{
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
