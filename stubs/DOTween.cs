// Small working replacement for DOTween (namespace DG.Tweening): the called shortcuts and sequences, tweened for real
// and advanced each frame by a hidden updater component, as DOTween itself does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, OutQuad, OutQuart }

	public abstract class Tween
	{
		internal float duration, elapsed;
		internal bool paused, started, done;
		internal TweenCallback onPlay, onComplete;
		internal Ease ease = Ease.OutQuad;

		internal void Goto(float time)
		{
			if (done) return;
			if (!started) { started = true; Begin(); onPlay?.Invoke(); }
			elapsed = Math.Min(time, duration);
			Apply();
			if (elapsed >= duration) { done = true; onComplete?.Invoke(); }
		}

		internal virtual void Begin() { }
		internal abstract void Apply();
	}

	public sealed class Tweener : Tween
	{
		readonly Func<Action<float>> start;
		Action<float> set;

		// start reads the start value when the tween begins and gives the setter for an eased progress 0..1.
		internal Tweener(float duration, Func<Action<float>> start)
		{
			this.duration = duration;
			this.start = start;
			DOTween.Add(this);
		}

		internal override void Begin() => set = start();

		internal override void Apply()
		{
			float t = duration > 0 ? elapsed / duration : 1;
			set(ease == Ease.Linear ? t : 1 - MathF.Pow(1 - t, ease == Ease.OutQuart ? 4 : 2));
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
		float last;

		public Sequence Append(Tween t)
		{
			last = duration;
			return Join(t);
		}

		public Sequence Join(Tween t)
		{
			DOTween.Remove(t);
			items.Add((last, t));
			duration = Math.Max(duration, last + t.duration);
			return this;
		}

		internal override void Apply()
		{
			foreach (var (at, tween) in items)
				if (elapsed >= at) tween.Goto(elapsed - at);
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() => Add(new DG.Tweening.Sequence());

		internal static T Add<T>(T t) where T : Tween
		{
			Updater.Tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t) => Updater.Tweens.Remove(t);

		class Updater : MonoBehaviour
		{
			static Updater instance;
			readonly List<Tween> tweens = new List<Tween>();

			/// <summary>
			/// Engine.Reset destroys this object along with the scene, and the next tween makes a
			/// new updater with an empty list; DOTween keeps its [DOTween] object across scene
			/// loads.
			/// </summary>
			internal static List<Tween> Tweens => (instance ? instance : instance = new GameObject("[DOTween]").AddComponent<Updater>()).tweens;

			void Update()
			{
				foreach (var t in tweens.ToArray())
					if (!t.paused) t.Goto(t.elapsed + Time.deltaTime);
				tweens.RemoveAll(t => t.done);
			}
		}
	}

	public static class ShortcutExtensions
	{
		static readonly Random random = new Random();

		static Tweener To(Func<float> get, Action<float> set, float end, float duration) =>
			new Tweener(duration, () => { float a = get(); return k => set(a * (1 - k) + end * k); });

		public static Tweener DOFade(this AudioSource source, float end, float duration) => To(() => source.volume, v => source.volume = v, end, duration);
		public static Tweener DOFade(this CanvasGroup group, float end, float duration) => To(() => group.alpha, v => group.alpha = v, end, duration);
		public static Tweener DOFade(this Image image, float end, float duration) =>
			To(() => image.color.a, v => image.color = new Color(image.color.r, image.color.g, image.color.b, v), end, duration);
		public static Tweener DOAnchorPosX(this RectTransform rect, float end, float duration) =>
			To(() => rect.anchoredPosition.x, v => rect.anchoredPosition = new Vector2(v, rect.anchoredPosition.y), end, duration);
		public static Tweener DOLocalMoveX(this Transform transform, float end, float duration) =>
			To(() => transform.localPosition.x, v => transform.localPosition = new Vector3(v, transform.localPosition.y, transform.localPosition.z), end, duration);
		/// <summary>
		/// Each Euler angle is interpolated on its own, so a turn can go the long way round;
		/// DOTween's default rotate mode takes the shortest way.
		/// </summary>
		public static Tweener DORotate(this Transform transform, Vector3 end, float duration) =>
			new Tweener(duration, () => { var a = transform.eulerAngles; return k => transform.eulerAngles = a * (1 - k) + end * k; });

		// A random offset that decays to nothing, ending back at the start (vibrato, randomness and snapping are not modelled).
		public static Tweener DOShakePosition(this Transform transform, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false) =>
			new Tweener(duration, () =>
			{
				var a = transform.localPosition;
				return k => transform.localPosition = a + new Vector3(R() * strength.x, R() * strength.y, R() * strength.z) * (1 - k);
			});

		static float R() => (float)random.NextDouble() * 2 - 1;
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T Pause<T>(this T t) where T : Tween { t.paused = true; return t; }
		public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }
		public static void Complete(this Tween t) => t.Goto(t.duration);
	}
}
