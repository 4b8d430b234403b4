// Stand-in for NGUI's UICenterOnChild: Recenter moves the parent scroll view so the child nearest the view's centre sits in it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public void Recenter()
	{
		UIScrollView view = GetComponentInParent<UIScrollView>();
		if (view == null) return;
		UIPanel panel = view.panel;
		Transform viewTrans = view.transform;
		Vector2 clip = panel != null ? panel.clipOffset : Vector2.zero;
		Vector3 center = viewTrans.TransformPoint(new Vector3(clip.x, clip.y, 0f));

		Transform closest = null;
		float best = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			float d = Vector3.Distance(child.position, center);
			if (d < best)
			{
				best = d;
				closest = child;
			}
		}
		if (closest == null) return;

		Vector3 offset = center - closest.position;
		if (viewTrans.parent != null) offset = viewTrans.parent.InverseTransformVector(offset);
		offset.z = 0f;
		view.MoveRelative(offset);
	}
}
