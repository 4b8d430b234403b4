// Stand-in for NGUI's UITable: stacks its active children top to bottom by their widgets' heights.
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public virtual void Reposition()
	{
		repositionNow = false;
		float y = 0f;
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, y, child.localPosition.z);
			UIWidget w = child.GetComponent<UIWidget>();
			if (w != null) y -= w.height;
		}
	}
}
