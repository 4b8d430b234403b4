// Stand-in for NGUI's TweenWidth: tweens the width of the UIWidget on the object.
using UnityEngine;

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	UIWidget mWidget;

	UIWidget widget
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget;
		}
	}

	public int value
	{
		get { return widget != null ? widget.width : 0; }
		set { if (widget != null) widget.width = value; }
	}

	/// <summary>
	/// NGUI's TweenWidth has an updateTable option that repositions a parent UITable; this stub has
	/// none.
	/// </summary>
	protected override void OnUpdate(float f)
	{
		value = Mathf.RoundToInt(Lerp(from, to, f));
	}

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration, 0f);
		comp.mWidget = widget;
		comp.from = widget.width;
		comp.to = width;
		comp.EndNowIfInstant();
		return comp;
	}
}
