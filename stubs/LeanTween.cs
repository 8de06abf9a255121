// Stand-in for LeanTween (a tween library; outside code): a small working replacement. Tweens advance every frame
// with their ease and speed, call their update and complete callbacks, and can be cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only three ease types exist in this stub; LeanTween defines many more, such as easeInQuad.
/// </summary>
public enum LeanTweenType { linear, easeOutQuint, easeOutElastic }

public class LTDescr
{
	internal GameObject target;
	internal float time, passed, speed = -1f;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action<float> apply;
	internal Func<float> pathLength;
	internal Action onComplete;
	internal Action<float, object> onUpdateObject;
	internal bool done;

	public LTDescr setEase(LeanTweenType e) { ease = e; return this; }
	public LTDescr setSpeed(float s) { speed = s; return this; }
	public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
	public LTDescr setOnUpdate(Action<float, object> a) { onUpdateObject = a; return this; }
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static bool hooked;

	/// <summary>
	/// maxTweens is ignored in this stub, which keeps an unbounded list; LeanTween uses it to size
	/// its pool of tweens.
	/// </summary>
	public static void init(int maxTweens = 400) { Hook(); }

	static void Hook()
	{
		if (hooked) return;
		Engine.onFrame += Update;
		hooked = true;
	}

	static LTDescr Add(GameObject target, float time, Action<float> apply, Func<float> pathLength = null)
	{
		Hook();
		LTDescr d = new LTDescr { target = target, time = time, apply = apply, pathLength = pathLength };
		tweens.Add(d);
		return d;
	}

	static void Update()
	{
		foreach (LTDescr d in tweens.ToList())
		{
			if (d.done) continue;
			if (d.target == null) { d.done = true; tweens.Remove(d); continue; }
			if (d.speed > 0 && d.pathLength != null) { d.time = d.pathLength() / d.speed; d.speed = -1f; }
			d.passed += Time.deltaTime;
			float t = d.time <= 0 ? 1f : Mathf.Clamp01(d.passed / d.time);
			float e = Ease(d.ease, t);
			d.apply(e);
			if (d.onUpdateObject != null) d.onUpdateObject(e, d.target);
			if (t >= 1f)
			{
				d.done = true;
				tweens.Remove(d);
				if (d.onComplete != null) d.onComplete();
			}
		}
	}

	static float Ease(LeanTweenType e, float t)
	{
		switch (e)
		{
			case LeanTweenType.easeOutQuint: return 1f - (float)Math.Pow(1f - t, 5);
			case LeanTweenType.easeOutElastic:
				return t <= 0f ? 0f : t >= 1f ? 1f : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
			default: return t;
		}
	}

	// A path of groups of four points (start, control, control, end) is followed as cubic Bezier curves.
	static Vector3 Bezier(Vector3[] p, float t)
	{
		int curves = Math.Max(1, p.Length / 4);
		float s = t * curves;
		int i = Math.Min(curves - 1, (int)s);
		float u = s - i;
		Vector3 a = p[i * 4], b = p[Math.Min(i * 4 + 1, p.Length - 1)], c = p[Math.Min(i * 4 + 2, p.Length - 1)], d = p[Math.Min(i * 4 + 3, p.Length - 1)];
		float v = 1f - u;
		return a * (v * v * v) + b * (3 * v * v * u) + c * (3 * v * u * u) + d * (u * u * u);
	}

	static float Length(Vector3[] p)
	{
		float l = 0; Vector3 prev = Bezier(p, 0);
		for (int i = 1; i <= 20; i++) { Vector3 n = Bezier(p, i / 20f); l += Vector3.Distance(prev, n); prev = n; }
		return l;
	}

	public static LTDescr move(GameObject g, Vector3 to, float time)
	{
		Vector3 from = g.transform.position;
		return Add(g, time, e => g.transform.position = Vector3.LerpUnclamped(from, to, e), () => Vector3.Distance(from, to));
	}
	public static LTDescr move(GameObject g, Vector3[] path, float time)
	{
		return Add(g, time, e => g.transform.position = Bezier(path, Mathf.Clamp01(e)), () => Length(path));
	}
	public static LTDescr move(RectTransform r, Vector3 to, float time)
	{
		Vector3 from = r.anchoredPosition3D;
		return Add(r.gameObject, time, e => r.anchoredPosition3D = Vector3.LerpUnclamped(from, to, e), () => Vector3.Distance(from, to));
	}
	public static LTDescr move(RectTransform r, Vector2 to, float time) { return move(r, new Vector3(to.x, to.y, r.anchoredPosition3D.z), time); }
	public static LTDescr scale(GameObject g, Vector3 to, float time)
	{
		Vector3 from = g.transform.localScale;
		return Add(g, time, e => g.transform.localScale = Vector3.LerpUnclamped(from, to, e));
	}
	public static LTDescr scale(RectTransform r, Vector3 to, float time) { return scale(r.gameObject, to, time); }
	public static LTDescr color(RectTransform r, Color to, float time)
	{
		Graphic gr = r.GetComponent<Graphic>();
		Color from = gr != null ? gr.color : Color.white;
		return Add(r.gameObject, time, e => { if (gr != null) gr.color = Color.Lerp(from, to, e); });
	}
	public static void cancel(GameObject g)
	{
		foreach (LTDescr d in tweens.Where(t => ReferenceEquals(t.target, g)).ToList()) { d.done = true; tweens.Remove(d); }
	}
}
