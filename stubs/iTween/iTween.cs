// Stand-in for iTween: a small working replacement; an iTween component on the target moves/scales/punches it on the game clock.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutQuad }
	public enum LoopType { loop }

	enum Kind { Move, Scale, PunchScale, PunchPosition }

	Kind kind;
	Vector3 value;          // the end position/scale, or the punch amount
	float time = 1f;
	float delay;
	string ease = "easeoutexpo";
	bool loop;
	bool running;
	bool stopped;
	float elapsed;
	Vector3 from;

	// Keys are matched without regard to case, as iTween does ("easeType" and "easetype").
	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args["position"], args); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, Kind.Move, position, Hash("time", time)); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.Scale, scale, Hash("time", time)); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args["amount"], args); }
	public static void PunchPosition(GameObject target, Vector3 amount, float time) { Launch(target, Kind.PunchPosition, amount, Hash("time", time)); }

	static void Launch(GameObject target, Kind kind, object value, Hashtable args)
	{
		if (target == null)
			return;
		var tween = target.AddComponent<iTween>();
		// A new tween of a kind replaces the running one; a new punch keeps the first one's rest value.
		foreach (var old in target.GetComponents<iTween>())
		{
			if (old == tween || old.stopped || old.kind != kind)
				continue;
			if (old.running && (kind == Kind.PunchScale || kind == Kind.PunchPosition))
			{
				tween.running = true;
				tween.from = old.from;
			}
			old.stopped = true;
			Destroy(old);
		}
		tween.kind = kind;
		tween.value = value is Transform t ? t.position : (Vector3)value;
		if (args["time"] != null)
			tween.time = Convert.ToSingle(args["time"]);
		if (args["delay"] != null)
			tween.delay = Convert.ToSingle(args["delay"]);
		if (args["easetype"] != null)
			tween.ease = args["easetype"].ToString().ToLowerInvariant();
		tween.loop = args["looptype"] != null && args["looptype"].ToString() == "loop";
	}

	void Update()
	{
		if (stopped)
			return;
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return;
		}
		if (!running)
		{
			running = true;
			from = kind == Kind.Move ? transform.position : kind == Kind.PunchPosition ? transform.localPosition : transform.localScale;
		}
		elapsed += Time.deltaTime;
		float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
		switch (kind)
		{
			case Kind.Move: transform.position = from + (value - from) * Ease(ease, t); break;
			case Kind.Scale: transform.localScale = from + (value - from) * Ease(ease, t); break;
			case Kind.PunchScale: transform.localScale = from + value * Punch(t); break;
			case Kind.PunchPosition: transform.localPosition = from + value * Punch(t); break;
		}
		if (t < 1f)
			return;
		if (loop)
			elapsed = 0f;
		else
		{
			stopped = true;
			Destroy(this);
		}
	}

	// A swing out to the full amount that dies away and ends back at rest (0 at t = 0 and t = 1).
	static float Punch(float t)
	{
		return (float)((1.0 - t) * Math.Sin(t * Math.PI * 6.0) * 1.2);
	}

	static float Ease(string name, float t)
	{
		switch (name)
		{
			case "easeinquad": return t * t;
			case "easeoutquad": return t * (2f - t);
			case "easeoutcirc": return (float)Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
			case "easeoutquint": return 1f - (float)Math.Pow(1.0 - t, 5.0);
			case "easeinback": return t * t * (2.70158f * t - 1.70158f);
			default: return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);   // easeOutExpo, iTween's default
		}
	}
}
