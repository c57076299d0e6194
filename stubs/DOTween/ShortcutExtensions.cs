// A small working replacement of DOTween, written from its callers: the DO shortcuts on engine objects.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// ---- Transform: position ----
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return PositionTween(target, false, endValue, duration, Axis.All, snapping);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return PositionTween(target, false, new Vector3(endValue, 0, 0), duration, Axis.X, snapping);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return PositionTween(target, false, new Vector3(0, endValue, 0), duration, Axis.Y, snapping);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return PositionTween(target, true, endValue, duration, Axis.All, snapping);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return PositionTween(target, true, new Vector3(endValue, 0, 0), duration, Axis.X, snapping);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return PositionTween(target, true, new Vector3(0, endValue, 0), duration, Axis.Y, snapping);
		}

		/// <summary>
		/// Returns a single Tweener whose plugin adds parabolic arcs to a straight move, where
		/// DOTween's DOJump builds and returns a Sequence.
		/// </summary>
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			return VectorTween(target, () => target.position, v => target.position = v, endValue, duration, Axis.All, snapping, new JumpPlugin(jumpPower, numJumps));
		}

		/// <summary>
		/// As with DOJump, this returns a single Tweener, where DOTween returns a Sequence.
		/// </summary>
		public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			return VectorTween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Axis.All, snapping, new JumpPlugin(jumpPower, numJumps));
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			var plugin = new ShakePlugin(strength, vibrato, randomness, fadeOut);
			return VectorTween(target, () => target.position, v => target.position = v, Vector3.zero, duration, Axis.All, snapping, plugin).SetEase(Ease.Linear);
		}

		// ---- Transform: scale ----
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return ScaleTween(target, endValue, duration, Axis.All);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return ScaleTween(target, new Vector3(endValue, endValue, endValue), duration, Axis.All);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
		{
			return ScaleTween(target, new Vector3(endValue, 0, 0), duration, Axis.X);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
		{
			return ScaleTween(target, new Vector3(0, endValue, 0), duration, Axis.Y);
		}

		// ---- Transform: rotation ----
		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return RotationTween(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return RotationTween(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
		}

		// ---- any component: control by target ----
		public static void DOKill(this Component target, bool complete = false)
		{
			DOTween.Kill(target, complete);
		}

		/// <summary>
		/// Returns nothing here, while DOTween's DOPause returns the number of tweens it paused.
		/// </summary>
		public static void DOPause(this Component target)
		{
			DOTween.Pause(target);
		}

		// ---- colours and alpha ----
		public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return ColorTween(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), duration, true);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return ColorTween(target, () => target.color, c => target.color = c, endValue, duration, false);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
		{
			return ColorTween(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), duration, true);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			var t = new TweenerCore<float, float, FloatOptions>(target, () => target.alpha, a => target.alpha = a, endValue, duration, new FloatOptions(), FloatPlugin.Instance);
			DOTween.Add(t);
			return t;
		}

		// ---- builders ----
		static TweenerCore<Vector3, Vector3, VectorOptions> PositionTween(Transform target, bool local, Vector3 endValue, float duration, Axis axis, bool snapping)
		{
			if (local) return VectorTween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, axis, snapping, VectorPlugin.Instance);
			return VectorTween(target, () => target.position, v => target.position = v, endValue, duration, axis, snapping, VectorPlugin.Instance);
		}

		static TweenerCore<Vector3, Vector3, VectorOptions> ScaleTween(Transform target, Vector3 endValue, float duration, Axis axis)
		{
			return VectorTween(target, () => target.localScale, v => target.localScale = v, endValue, duration, axis, false, VectorPlugin.Instance);
		}

		static TweenerCore<Vector3, Vector3, VectorOptions> VectorTween(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, Axis axis, bool snapping, TweenPlugin<Vector3, Vector3, VectorOptions> plugin)
		{
			var options = new VectorOptions { axis = axis, snapping = snapping };
			var t = new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, options, plugin);
			DOTween.Add(t);
			return t;
		}

		static TweenerCore<Quaternion, Vector3, QuaternionOptions> RotationTween(Transform target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
		{
			var options = new QuaternionOptions { rotateMode = mode };
			var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, getter, setter, endValue, duration, options, RotationPlugin.Instance);
			DOTween.Add(t);
			return t;
		}

		static TweenerCore<Color, Color, ColorOptions> ColorTween(Component target, Func<Color> getter, Action<Color> setter, Color endValue, float duration, bool alphaOnly)
		{
			var options = new ColorOptions { alphaOnly = alphaOnly };
			var t = new TweenerCore<Color, Color, ColorOptions>(target, getter, setter, endValue, duration, options, ColorPlugin.Instance);
			DOTween.Add(t);
			return t;
		}
	}
}
