// A small working replacement of DOTween, written from its callers: eases and rotation modes.
using System;

namespace DG.Tweening
{
	// Unset is what a serialized Ease field holds until it is given one: the default ease, OutQuad.
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		InExpo,
		InBack,
		OutBack,
		OutBounce,
		Flash
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		LocalAxisAdd
	}

	internal static class EaseCurve
	{
		internal static float Evaluate(Ease ease, float t, float overshoot, float period)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1 - (float)Math.Cos(t * Math.PI / 2);
				case Ease.InExpo:
					return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
				case Ease.InBack:
					return t * t * ((overshoot + 1) * t - overshoot);
				case Ease.OutBack:
					t -= 1;
					return t * t * ((overshoot + 1) * t + overshoot) + 1;
				case Ease.OutBounce:
					return Bounce(t);
				case Ease.Flash:
					return Flash(t, overshoot, period);
				default:
					return t * (2 - t);
			}
		}

		static float Bounce(float t)
		{
			const float k = 7.5625f, d = 2.75f;
			if (t < 1 / d) return k * t * t;
			if (t < 2 / d)
			{
				t -= 1.5f / d;
				return k * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return k * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return k * t * t + 0.984375f;
		}

		// Goes back and forth between start and end once per flash (overshoot = number of flashes),
		// ending on the end value for an odd count and on the start value for an even one. A
		// positive period weakens the flashes with time, a negative one strengthens them.
		static float Flash(float t, float flashes, float period)
		{
			int n = Math.Max(1, (int)Math.Round(flashes));
			t = Math.Max(0, Math.Min(1, t));
			float p = t * n;
			int step = Math.Min(n - 1, (int)p);
			float frac = p - step;
			float wave = step % 2 == 0 ? frac : 1 - frac;
			float rest = n % 2 == 1 ? 1 : 0;
			period = Math.Max(-1, Math.Min(1, period));
			float strength = period >= 0 ? 1 - period * t : 1 + period * (1 - t);
			return rest + (wave - rest) * strength;
		}
	}
}
