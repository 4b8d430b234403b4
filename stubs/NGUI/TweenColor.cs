// Stand-in for NGUI's TweenColor: tweens the colour of the UIWidget on the object, else the first one below it.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	UIWidget widget
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			}
			return mWidget;
		}
	}

	public Color value
	{
		get { return widget != null ? widget.color : Color.white; }
		set { if (widget != null) widget.color = value; }
	}

	protected override void OnUpdate(float f)
	{
		value = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration, 0f);
		comp.from = comp.value;
		comp.to = color;
		comp.EndNowIfInstant();
		return comp;
	}
}
