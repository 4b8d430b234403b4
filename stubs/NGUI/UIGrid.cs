// Stand-in for NGUI's UIGrid: lays its active children out in cells, in rows.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	// Inspector values: how many cells a row holds before wrapping (0: never wraps), and the cell size.
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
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

	// The active children, in sibling order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	// Lays out the other children without this one; true if it was one of them.
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (!list.Remove(t)) return false;
		Layout(list);
		return true;
	}

	public virtual void Reposition()
	{
		repositionNow = false;
		Layout(GetChildList());
	}

	void Layout(List<Transform> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			int col = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			Vector3 pos = list[i].localPosition;
			list[i].localPosition = new Vector3(col * cellWidth, -row * cellHeight, pos.z);
		}
	}
}
