// Stand-in for NGUI's UIProgressBar: a value between 0 and 1 and its foreground widget.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public UIWidget foregroundWidget;

	float mValue = 1f;

	public float value { get { return mValue; } set { Set(value, true); } }

	public void Set(float val, bool notify = true)
	{
		mValue = Mathf.Clamp01(val);
	}
}
