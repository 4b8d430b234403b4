// Stand-in for NGUI's NGUIMath: only OverlayPosition (with no separate cameras here, the UI object takes the target's world position).
using UnityEngine;

public static class NGUIMath
{
	public static void OverlayPosition(Transform trans, Transform target)
	{
		trans.position = target.position;
	}
}
