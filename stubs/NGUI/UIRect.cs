// Stand-in for NGUI's UIRect: alpha and anchors, the anchors kept as plain data.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = (int)Math.Floor(absolute + 0.5f);
		}
	}

	public enum AnchorUpdate { OnEnable, OnUpdate }

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	/// <summary>
	/// An empty body here; in NGUI this repositions the rect from its anchor targets.
	/// </summary>
	public void UpdateAnchors() { }

	public void SetAnchor(Transform t)
	{
		SetAnchors(t, 0f, 0f, 1f, 1f, 0, 0, 0, 0);
	}

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go != null ? go.transform : null);
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchors(go != null ? go.transform : null, 0f, 0f, 1f, 1f, left, bottom, right, top);
	}

	public void SetAnchor(GameObject go, float left, float bottom, float right, float top)
	{
		SetAnchors(go != null ? go.transform : null, left, bottom, right, top, 0, 0, 0, 0);
	}

	/// <summary>
	/// Only stores the anchors, whereas NGUI's SetAnchor also updates them, so the rect moves at
	/// once.
	/// </summary>
	void SetAnchors(Transform t, float left, float bottom, float right, float top, int absLeft, int absBottom, int absRight, int absTop)
	{
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
		leftAnchor.relative = left;
		bottomAnchor.relative = bottom;
		rightAnchor.relative = right;
		topAnchor.relative = top;
		leftAnchor.absolute = absLeft;
		bottomAnchor.absolute = absBottom;
		rightAnchor.absolute = absRight;
		topAnchor.absolute = absTop;
	}
}
