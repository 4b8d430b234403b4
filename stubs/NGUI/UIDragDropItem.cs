// Stand-in for NGUI's UIDragDropItem: a drag starts on the "OnDragStart" message and ends on "OnDragEnd" over UICamera.hoveredObject.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected Transform mParent;
	protected bool mDragging;

	protected virtual void Start()
	{
		mTrans = transform;
	}

	protected virtual void Update() { }

	protected virtual void OnDragStart()
	{
		StartDragging();
	}

	protected virtual void OnDragEnd()
	{
		StopDragging(UICamera.hoveredObject);
	}

	public void StartDragging()
	{
		if (mDragging) return;
		mDragging = true;
		OnDragDropStart();
	}

	// Ends the drag over the given surface (null: dropped on nothing).
	public void StopDragging(GameObject surface)
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(surface);
	}

	// While dragged the item's collider is off, so it is never its own drop surface.
	protected virtual void OnDragDropStart()
	{
		mParent = transform.parent;
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = false;
	}

	// Back under the parent it was dragged from, collider on again.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = true;
		if (mParent != null) transform.parent = mParent;
	}
}
