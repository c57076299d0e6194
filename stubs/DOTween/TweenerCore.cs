// A small working replacement of DOTween, written from its callers: tweeners and their value plugins.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
	public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		internal readonly Func<T1> getter;
		internal readonly Action<T1> setter;
		internal readonly TweenPlugin<T1, T2, TPlugOptions> plugin;
		internal TPlugOptions options;
		internal T1 startRaw;
		internal T2 startValue, endValue, changeValue;

		internal TweenerCore(object target, Func<T1> getter, Action<T1> setter, T2 endValue, float duration, TPlugOptions options, TweenPlugin<T1, T2, TPlugOptions> plugin)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = Math.Max(0, duration);
			this.options = options;
			this.plugin = plugin;
		}

		// The start value is read here, when the tween starts playing after its delay.
		internal override void Startup()
		{
			startRaw = getter();
			plugin.Startup(this);
		}

		internal override void Apply(float position)
		{
			setter(plugin.Evaluate(this, position));
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	/// <summary>
	/// There is no Z entry here, unlike DOTween's AxisConstraint, so no tween in this stub can be
	/// limited to the z axis alone.
	/// </summary>
	internal enum Axis { All, X, Y }

	public struct VectorOptions
	{
		internal Axis axis;
		internal bool snapping;
	}

	public struct ColorOptions
	{
		internal bool alphaOnly;
	}

	public struct FloatOptions
	{
		internal bool snapping;
	}

	public struct QuaternionOptions
	{
		internal RotateMode rotateMode;
	}
}

namespace DG.Tweening.Plugins
{
	internal abstract class TweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
	{
		internal abstract void Startup(TweenerCore<T1, T2, TPlugOptions> t);
		internal abstract T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float position);

		internal static Vector3 Snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}
	}

	internal sealed class VectorPlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
	{
		internal static readonly VectorPlugin Instance = new VectorPlugin();

		internal override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
		{
			Vector3 s = t.startRaw, e = t.endValue;
			if (t.options.axis == Axis.X) e = new Vector3(t.isRelative ? s.x + e.x : e.x, s.y, s.z);
			else if (t.options.axis == Axis.Y) e = new Vector3(s.x, t.isRelative ? s.y + e.y : e.y, s.z);
			else if (t.isRelative) e = s + e;
			t.startValue = s;
			t.endValue = e;
			t.changeValue = e - s;
		}

		// A one-axis tween writes only its axis; the others keep what they hold now.
		internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float position)
		{
			Vector3 v = Snap(t.startValue + t.changeValue * position, t.options.snapping);
			if (t.options.axis == Axis.All) return v;
			Vector3 now = t.getter();
			if (t.options.axis == Axis.X) now.x = v.x;
			else now.y = v.y;
			return now;
		}
	}

	// Parabolic arcs of the given height over a straight move, numJumps of them.
	internal sealed class JumpPlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
	{
		readonly float m_power;
		readonly int m_jumps;

		internal JumpPlugin(float power, int jumps)
		{
			m_power = power;
			m_jumps = Math.Max(1, jumps);
		}

		internal override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
		{
			Vector3 s = t.startRaw;
			Vector3 e = t.isRelative ? s + t.endValue : t.endValue;
			t.startValue = s;
			t.endValue = e;
			t.changeValue = e - s;
		}

		internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float position)
		{
			Vector3 v = t.startValue + t.changeValue * position;
			if (position > 0 && position < 1)
			{
				float f = position * m_jumps;
				f -= (float)Math.Floor(f);
				v.y += m_power * 4 * f * (1 - f);
			}
			return Snap(v, t.options.snapping);
		}
	}

	// Random offsets around the start, vibrato of them a second, each roughly opposite the last
	// (randomness, in degrees, turns it aside), shrinking to nothing at the end when fading out.
	internal sealed class ShakePlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
	{
		readonly Vector3 m_strength;
		readonly int m_vibrato;
		readonly float m_randomness;
		readonly bool m_fadeOut;
		Vector3[] m_points;

		internal ShakePlugin(Vector3 strength, int vibrato, float randomness, bool fadeOut)
		{
			m_strength = strength;
			m_vibrato = vibrato;
			m_randomness = randomness;
			m_fadeOut = fadeOut;
		}

		internal override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
		{
			t.startValue = t.endValue = t.startRaw;
			t.changeValue = Vector3.zero;
			int count = Math.Max(2, Mathf.RoundToInt(m_vibrato * t.duration));
			m_points = new Vector3[count + 1];
			bool planar = m_strength.z == 0;
			float angle = UnityEngine.Random.Range(0f, 360f);
			Vector3 dir = RandomDirection();
			for (int i = 1; i < count; i++)
			{
				float turn = UnityEngine.Random.Range(-m_randomness, m_randomness);
				if (planar)
				{
					angle += i == 1 ? 0 : 180 + turn;
					dir = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
				}
				else if (i > 1)
				{
					dir = (Quaternion.AngleAxis(turn, RandomDirection()) * -dir).normalized;
				}
				float fade = m_fadeOut ? (float)(count - i) / count : 1;
				m_points[i] = Vector3.Scale(m_strength, dir) * fade;
			}
		}

		static Vector3 RandomDirection()
		{
			Vector3 v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
			return v.sqrMagnitude < 1e-4f ? Vector3.right : v.normalized;
		}

		internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float position)
		{
			int count = m_points.Length - 1;
			float f = Mathf.Clamp01(position) * count;
			int i = Math.Min(count - 1, (int)f);
			Vector3 offset = Vector3.LerpUnclamped(m_points[i], m_points[i + 1], f - i);
			return Snap(t.startValue + offset, t.options.snapping);
		}
	}

	internal sealed class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
	{
		internal static readonly ColorPlugin Instance = new ColorPlugin();

		internal override void Startup(TweenerCore<Color, Color, ColorOptions> t)
		{
			Color s = t.startRaw, e = t.endValue;
			if (t.options.alphaOnly) e = new Color(s.r, s.g, s.b, t.isRelative ? s.a + e.a : e.a);
			else if (t.isRelative) e = s + e;
			t.startValue = s;
			t.endValue = e;
			t.changeValue = new Color(e.r - s.r, e.g - s.g, e.b - s.b, e.a - s.a);
		}

		internal override Color Evaluate(TweenerCore<Color, Color, ColorOptions> t, float position)
		{
			return t.startValue + t.changeValue * position;
		}
	}

	internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
	{
		internal static readonly FloatPlugin Instance = new FloatPlugin();

		internal override void Startup(TweenerCore<float, float, FloatOptions> t)
		{
			t.startValue = t.startRaw;
			if (t.isRelative) t.endValue += t.startValue;
			t.changeValue = t.endValue - t.startValue;
		}

		internal override float Evaluate(TweenerCore<float, float, FloatOptions> t, float position)
		{
			float v = t.startValue + t.changeValue * position;
			return t.options.snapping ? (float)Math.Round(v) : v;
		}
	}

	// Interpolates euler angles: Fast takes the shortest way to the end angles, FastBeyond360 turns
	// through the full difference, LocalAxisAdd adds the given angles about the start's own axes.
	// A relative rotation turns by the given angles in full.
	internal sealed class RotationPlugin : TweenPlugin<Quaternion, Vector3, QuaternionOptions>
	{
		internal static readonly RotationPlugin Instance = new RotationPlugin();

		internal override void Startup(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
		{
			Vector3 s = t.startRaw.eulerAngles, e = t.endValue;
			t.startValue = s;
			if (t.options.rotateMode == RotateMode.LocalAxisAdd || t.isRelative)
			{
				t.changeValue = e;
				if (t.options.rotateMode != RotateMode.LocalAxisAdd) t.endValue = s + e;
			}
			else if (t.options.rotateMode == RotateMode.FastBeyond360)
			{
				t.changeValue = e - s;
			}
			else
			{
				t.changeValue = new Vector3(DeltaAngle(s.x, e.x), DeltaAngle(s.y, e.y), DeltaAngle(s.z, e.z));
			}
		}

		static float DeltaAngle(float from, float to)
		{
			float d = (to - from) % 360;
			if (d > 180) d -= 360;
			else if (d <= -180) d += 360;
			return d;
		}

		internal override Quaternion Evaluate(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, float position)
		{
			if (t.options.rotateMode == RotateMode.LocalAxisAdd) return t.startRaw * Quaternion.Euler(t.changeValue * position);
			return Quaternion.Euler(t.startValue + t.changeValue * position);
		}
	}
}
