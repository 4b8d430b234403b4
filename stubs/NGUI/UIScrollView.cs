// Stand-in for NGUI's UIScrollView: moves its content by moving itself and shifting its panel's clip offset back.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	// Content units moved per unit of scroll delta.
	const float ScrollUnits = 100f;

	public OnDragNotification onDragStarted;

	bool mStarted;
	Vector3 mStartPosition;

	// The UIPanel on the same object.
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Start()
	{
		RecordStart();
	}

	// Back to where the content started.
	public void ResetPosition()
	{
		RecordStart();
		MoveRelative(mStartPosition - transform.localPosition);
	}

	// A negative delta moves the view down the content (the clip offset's y falls).
	public void Scroll(float delta)
	{
		RecordStart();
		MoveRelative(new Vector3(0f, -delta * ScrollUnits, 0f));
	}

	internal void MoveRelative(Vector3 offset)
	{
		transform.localPosition = transform.localPosition + offset;
		UIPanel p = panel;
		if (p == null) return;
		Vector2 clip = p.clipOffset;
		clip.x -= offset.x;
		clip.y -= offset.y;
		p.clipOffset = clip;
	}

	void RecordStart()
	{
		if (mStarted) return;
		mStarted = true;
		mStartPosition = transform.localPosition;
	}
}
