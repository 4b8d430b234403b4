// Stand-in for NGUI's UITexture: the UV rectangle, kept as state.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Rect mRect;

	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}
