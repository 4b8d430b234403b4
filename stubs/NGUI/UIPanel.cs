// Stand-in for NGUI's UIPanel: alpha, view size, clip offset and sorting, kept as state.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	// The view size; a blank panel sees a 1280x720 screen.
	public float width = 1280f;
	public float height = 720f;
	public Vector2 clipOffset { get; set; }
	public string sortingLayerName { get; set; }
	public int sortingOrder { get; set; }
	public bool useSortingOrder;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Vector2 GetViewSize()
	{
		return new Vector2(width, height);
	}
}
