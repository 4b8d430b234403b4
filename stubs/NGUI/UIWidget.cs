// Stand-in for NGUI's UIWidget: colour (with alpha), size and depth, kept as state.
using UnityEngine;

public class UIWidget : UIRect
{
	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;
	int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public virtual void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
	}
}
