// Small working replacement for DOTween (DG.Tweening): the shortcuts and chained settings that src/ calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();
	/// <summary>
	/// Holds only six easings, far fewer than DOTween's Ease.
	/// </summary>
	public enum Ease { Linear, InSine, OutSine, InOutSine, OutBack, OutQuad }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public class Tween
	{
		internal object target;
		internal Func<Vector3> get;
		internal Action<Vector3> set;
		internal Func<float, Vector3> shape;
		internal Vector3 value, from, to;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool relative, unscaled, wrap, started, killed;
		internal TweenCallback onComplete;

		void Begin()
		{
			started = true;
			from = get();
			to = relative ? from + value : value;
			if (wrap && !relative)
				for (int i = 0; i < 3; i++) to[i] = from[i] + Mathf.Repeat(to[i] - from[i] + 180, 360) - 180;
		}

		internal void Step(float dt)
		{
			if (target is UnityEngine.Object o && !o) { killed = true; return; }
			if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
			if (!started) Begin();
			elapsed += dt;
			if (duration <= 0 || loops >= 0 && elapsed >= duration * loops) { Complete(); return; }
			int k = (int)(elapsed / duration);
			Apply(k, elapsed / duration - k);
		}

		void Apply(int k, float t)
		{
			if (loopType == LoopType.Yoyo && k % 2 == 1) t = 1 - t;
			set(shape != null ? from + shape(t) : from + (to - from) * (Eval(t) + (loopType == LoopType.Incremental ? k : 0)));
		}

		internal void Complete()
		{
			killed = true;
			// On an infinite loop this stub stops the tween without moving it or calling
			// onComplete, whereas DOTween's Complete has no effect on infinitely looping tweens.
			if (loops < 0) return;
			if (!started) Begin();
			Apply(loops - 1, 1);
			onComplete?.Invoke();
		}

		float Eval(float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
				case Ease.InOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
				case Ease.OutBack: t -= 1; return t * t * (2.70158f * t + 1.70158f) + 1;
				default: return t * (2 - t);
			}
		}
	}

	public class Tweener : Tween { }

	class DOTweenRunner : MonoBehaviour
	{
		public List<Tween> tweens = new List<Tween>();

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
				if (!t.killed) t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
			tweens.RemoveAll(t => t.killed);
		}
	}

	public static class DOTween
	{
		static DOTweenRunner sRunner;

		internal static Tweener Go(object target, Func<Vector3> get, Action<Vector3> set, Vector3 value, float duration)
		{
			if (!sRunner)
			{
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sRunner = go.AddComponent<DOTweenRunner>();
			}
			Tweener t = new Tweener { target = target, get = get, set = set, value = value, duration = duration };
			sRunner.tweens.Add(t);
			return t;
		}

		internal static Tweener F(object target, Func<float> get, Action<float> set, float value, float duration) =>
			Go(target, () => new Vector3(get(), 0, 0), v => set(v.x), new Vector3(value, 0, 0), duration);

		internal static int Kill(object target, bool complete)
		{
			int n = 0;
			if (sRunner)
				foreach (Tween t in sRunner.tweens.ToArray())
					if (!t.killed && t.target == target)
					{
						n++;
						if (complete) t.Complete(); else t.killed = true;
					}
			return n;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
			F(null, () => getter(), v => setter(v), endValue, duration);
	}

	public static class ShortcutExtensions
	{
		static Tweener Axis(Transform t, int i, float v, float d, bool world) => DOTween.F(t,
			() => (world ? t.position : t.localPosition)[i],
			x => { Vector3 p = world ? t.position : t.localPosition; p[i] = x; if (world) t.position = p; else t.localPosition = p; }, v, d);

		static Tweener Rot(Transform t, Vector3 v, float d, RotateMode mode, bool world)
		{
			Tweener tw = DOTween.Go(t, () => world ? t.eulerAngles : t.localEulerAngles,
				e => { if (world) t.eulerAngles = e; else t.localEulerAngles = e; }, v, d);
			tw.wrap = mode == RotateMode.Fast;
			// Both Add modes here just add the vector to the Euler angles in the chosen space,
			// whereas DOTween adds the rotation about world or local axes.
			tw.relative = mode >= RotateMode.WorldAxisAdd;
			return tw;
		}

		public static Tweener DOLocalMove(this Transform t, Vector3 v, float d) => DOTween.Go(t, () => t.localPosition, p => t.localPosition = p, v, d);
		public static Tweener DOLocalMoveX(this Transform t, float v, float d) => Axis(t, 0, v, d, false);
		public static Tweener DOLocalMoveY(this Transform t, float v, float d) => Axis(t, 1, v, d, false);
		public static Tweener DOLocalMoveZ(this Transform t, float v, float d) => Axis(t, 2, v, d, false);
		public static Tweener DOMoveZ(this Transform t, float v, float d) => Axis(t, 2, v, d, true);
		public static Tweener DOLocalRotate(this Transform t, Vector3 v, float d, RotateMode mode = RotateMode.Fast) => Rot(t, v, d, mode, false);
		public static Tweener DORotate(this Transform t, Vector3 v, float d, RotateMode mode = RotateMode.Fast) => Rot(t, v, d, mode, true);
		public static Tweener DOScale(this Transform t, float v, float d) => DOTween.Go(t, () => t.localScale, s => t.localScale = s, Vector3.one * v, d);

		public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			Tweener tw = DOTween.Go(t, () => t.localPosition, p => t.localPosition = p, Vector3.zero, duration);
			tw.shape = x =>
			{
				float s = Mathf.Sin(x * vibrato * Mathf.PI) * (1 - x);
				Vector3 o = punch * (s < 0 ? s * elasticity : s);
				return snapping ? new Vector3(Mathf.Round(o.x), Mathf.Round(o.y), Mathf.Round(o.z)) : o;
			};
			return tw;
		}

		public static Tweener DOFade(this CanvasGroup g, float v, float d) => DOTween.F(g, () => g.alpha, a => g.alpha = a, v, d);

		public static Tweener DOFade(this Text g, float v, float d) =>
			DOTween.F(g, () => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, v, d);

		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = type; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public class DOTweenPath : MonoBehaviour
	{
		public Vector3[] wps;
		public float duration = 1;

		public void DOPlay()
		{
			if (wps == null || wps.Length == 0) return;
			Transform t = transform;
			List<Vector3> p = new List<Vector3> { t.localPosition };
			p.AddRange(wps);
			float total = 0;
			for (int i = 1; i < p.Count; i++) total += Vector3.Distance(p[i - 1], p[i]);
			DOTween.F(t, () => 0, s =>
			{
				int i = 1;
				for (float l; i < p.Count - 1 && s > (l = Vector3.Distance(p[i - 1], p[i])); i++) s -= l;
				float seg = Vector3.Distance(p[i - 1], p[i]);
				t.localPosition = Vector3.Lerp(p[i - 1], p[i], seg > 0 ? s / seg : 1);
			}, total, duration).SetEase(Ease.Linear);
		}
	}
}
