/*
 * Arrow buttons move a scroll view by 55% of its visible width, then let the centering component
 * snap to the nearest child.
 */
using UnityEngine;

public class ScrollButtonHandler : MonoBehaviour {
	[SerializeField] UICenterOnChild center;
	[SerializeField] UIScrollView sView;
	[SerializeField] UIButton btnLeft;
	[SerializeField] UIButton btnRight;
	float step;
	Vector3 sViewPos;

	void Start() {
		EventDelegate.Set(btnLeft.onClick, () => ClickLeft());
		EventDelegate.Set(btnRight.onClick, () => ClickRight());
		// The position is captured once. Each click shifts the stored value and writes it back, so
		// any drag made since then is overwritten.
		sViewPos = sView.transform.localPosition;
		// An 800-wide view gives a step of 440.
		step = sView.GetComponent<UIPanel>().GetViewSize().x * .55f;
	}
	void ClickLeft() {
		sViewPos.x -= step;
		Clicked();
	}
	void ClickRight() {
		sViewPos.x += step;
		Clicked();
	}
	public void Clicked() {
		sView.transform.localPosition = sViewPos;
		center.Recenter();
	}
}
