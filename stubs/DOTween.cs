// Small working replacement of DOTween (DG.Tweening): tweens and sequences that change their targets over time,
// updated by the engine stand-in's player loop. Only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd }

	public class Tween
	{
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal bool started, completed, independentUpdate;
		internal Func<Action<float>> begin;
		Action<float> apply;
		TweenCallback onStart, onComplete;

		public Tween OnStart(TweenCallback action) { onStart = action; return this; }
		public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
		public Tween SetDelay(float delay) { this.delay = delay; return this; }
		public Tween SetUpdate(bool isIndependentUpdate) { independentUpdate = isIndependentUpdate; return this; }

		// Moves the tween to a time on its own timeline; true once it is complete.
		internal bool Goto(float time)
		{
			if (completed || time < delay)
				return completed;
			if (!started)
			{
				started = true;
				if (begin != null)
					apply = begin();
				onStart?.Invoke();
			}
			if (!Step(time - delay))
				return false;
			completed = true;
			onComplete?.Invoke();
			return true;
		}

		internal virtual bool Step(float time)
		{
			// Progress here is linear in time, while DOTween's default ease is OutQuad.
			float p = duration > 0 ? Math.Min(1, time / duration) : 1;
			apply?.Invoke(p);
			return p >= 1;
		}

		internal void Complete()
		{
			if (loops != -1)
				Goto(float.MaxValue);
		}
	}

	public class Sequence : Tween
	{
		List<(float at, Tween tween)> items = new List<(float, Tween)>();
		float loopStart;

		public Sequence Append(Tween t) => Insert(duration, t);
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence InsertCallback(float atPosition, TweenCallback callback) => Insert(atPosition, new Tween().OnComplete(callback));
		public Sequence SetLoops(int loops) { this.loops = loops; return this; }

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.tweens.Remove(t);
			items.Add((atPosition, t));
			duration = Math.Max(duration, atPosition + t.delay + t.duration);
			return this;
		}

		internal override bool Step(float time)
		{
			while (loops == -1 && duration > 0 && time - loopStart >= duration)
			{
				foreach (var item in items)
				{
					item.tween.Goto(duration - item.at);
					item.tween.completed = false;
				}
				loopStart += duration;
			}
			foreach (var item in items)
				item.tween.Goto(time - loopStart - item.at);
			return loops != -1 && time >= duration;
		}
	}

	public static class DOTween
	{
		internal static List<Tween> tweens = new List<Tween>();

		public static Sequence Sequence()
		{
			var s = new Sequence();
			tweens.Add(s);
			return s;
		}

		public static void KillAll(bool complete)
		{
			var all = tweens.ToArray();
			tweens.Clear();
			if (complete)
				foreach (var t in all)
					t.Complete();
		}

		// Tweens of destroyed targets are dropped, as DOTween's safe mode does.
		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			foreach (var t in tweens.ToArray())
			{
				if (!tweens.Contains(t))
					continue;
				if (t.target is UnityEngine.Object o && !o)
				{
					tweens.Remove(t);
					continue;
				}
				t.elapsed += t.independentUpdate ? unscaledDeltaTime : deltaTime;
				if (t.Goto(t.elapsed))
					tweens.Remove(t);
			}
		}

		internal static Tween To(object target, float duration, Func<Action<float>> begin)
		{
			var t = new Tween { target = target, duration = duration, begin = begin };
			tweens.Add(t);
			return t;
		}

		internal static Tween To(object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end) =>
			To(target, duration, () =>
			{
				var a = get();
				var b = end(a);
				return p => set(p >= 1 ? b : a + (b - a) * p);
			});
	}

	public static class ShortcutExtensions
	{
		public static Tween DOLocalMove(this Transform t, Vector3 to, float duration) =>
			DOTween.To(t, duration, () => t.localPosition, v => t.localPosition = v, a => to);

		public static Tween DOLocalMoveY(this Transform t, float to, float duration) =>
			DOTween.To(t, duration, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z), a => new Vector3(a.x, to, a.z));

		public static Tween DOLocalMoveZ(this Transform t, float to, float duration) =>
			DOTween.To(t, duration, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v.z), a => new Vector3(a.x, a.y, to));

		public static Tween DOMove(this Transform t, Vector3 to, float duration) =>
			DOTween.To(t, duration, () => t.position, v => t.position = v, a => to);

		/// <summary>
		/// Here the angles move in a straight line between the two triples in every mode but
		/// WorldAxisAdd, where DOTween's Fast mode takes the shortest turn.
		/// </summary>
		public static Tween DOLocalRotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast) =>
			DOTween.To(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, a => mode == RotateMode.WorldAxisAdd ? a + to : to);

		public static Tween DORotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast) => t.DOLocalRotate(to, duration, mode);

		public static Tween DOAnchorPos(this RectTransform t, Vector2 to, float duration) =>
			DOTween.To(t, duration, () => t.anchoredPosition3D, v => t.anchoredPosition = v, a => new Vector3(to.x, to.y, a.z));

		public static Tween DOAnchorPos3D(this RectTransform t, Vector3 to, float duration) =>
			DOTween.To(t, duration, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v, a => to);

		public static Tween DOSizeDelta(this RectTransform t, Vector2 to, float duration) =>
			DOTween.To(t, duration, () => t.sizeDelta, v => t.sizeDelta = v, a => to);

		public static Tween DOColor(this Graphic g, Color to, float duration) =>
			DOTween.To(g, duration, () =>
			{
				var a = g.color;
				return p => g.color = p >= 1 ? to : new Color(a.r + (to.r - a.r) * p, a.g + (to.g - a.g) * p, a.b + (to.b - a.b) * p, a.a + (to.a - a.a) * p);
			});

		public static void DOKill(this Transform t, bool complete)
		{
			foreach (var tween in DOTween.tweens.ToArray())
				if (ReferenceEquals(tween.target, t))
				{
					DOTween.tweens.Remove(tween);
					if (complete)
						tween.Complete();
				}
		}
	}
}
