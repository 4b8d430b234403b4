// Stand-in for NGUI's UITweener: runs from 0 to 1 over duration on the game clock (after delay), eased by method, in a style.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn }
	public enum Style { Once, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mElapsed;

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	// Once: reaches 1 at duration, then disables itself and runs onFinished. PingPong never finishes.
	void Update()
	{
		mElapsed += Time.deltaTime;
		float t = mElapsed - delay;
		if (t < 0f) return;
		float p = duration > 0f ? t / duration : 1f;
		if (style == Style.Once)
		{
			if (duration <= 0f || t >= duration - 1e-4f)
			{
				Sample(1f);
				enabled = false;
				EventDelegate.Execute(onFinished);
				return;
			}
			Sample(p);
		}
		else
		{
			p = p % 2f;
			Sample(p <= 1f ? p : 2f - p);
		}
	}

	protected void Sample(float factor)
	{
		OnUpdate(Ease(factor));
	}

	// Applies the eased factor: 0 is "from", 1 is "to".
	protected abstract void OnUpdate(float factor);

	// The component on the object (added if missing), restarted: no delay, once, no onFinished.
	protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.delay = delay;
		comp.style = Style.Once;
		comp.mElapsed = 0f;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	// Sets the end value at once and stops, for a zero duration.
	protected void EndNowIfInstant()
	{
		if (duration > 0f) return;
		Sample(1f);
		enabled = false;
	}

	protected static float Lerp(float from, float to, float f)
	{
		return from * (1f - f) + to * f;
	}

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - (float)Math.Sin(0.5 * Math.PI * (1f - f));
			case Method.EaseOut: return (float)Math.Sin(0.5 * Math.PI * f);
			case Method.EaseInOut: return f - (float)(Math.Sin(2.0 * Math.PI * f) / (2.0 * Math.PI));
			case Method.BounceIn: return 1f - BounceOut(1f - f);
			default: return f;
		}
	}

	static float BounceOut(float x)
	{
		const float n = 7.5625f, d = 2.75f;
		if (x < 1f / d) return n * x * x;
		if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
		if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
		x -= 2.625f / d;
		return n * x * x + 0.984375f;
	}
}
