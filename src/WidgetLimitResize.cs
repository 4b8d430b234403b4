/*
 * Shrinks an anchored NGUI widget once, in Awake, to at most limit, moving both opposite anchors
 * inward by half the excess to keep it centred.
 */
using UnityEngine;

public class WidgetLimitResize : MonoBehaviour
{
	[SerializeField]
	Constrain constrain;

	[SerializeField]
	float limit;

	UIWidget thisWidget;

	void Awake()
	{
		thisWidget = GetComponent <UIWidget> ();
		
		if (constrain == Constrain.Width) {
			if (thisWidget.width > limit) {
				// For example width 500 and limit 400 move each side in by 50; the int cast drops
				// fractions, so an odd excess leaves it one unit over.
				float resizeOffset = (thisWidget.width - limit) * 0.5f;
				thisWidget.leftAnchor.absolute += (int)resizeOffset;
				thisWidget.rightAnchor.absolute -= (int)resizeOffset;
			}
		} else if (constrain == Constrain.Height) {
			if (thisWidget.height > limit) {
				float resizeOffset = (thisWidget.height - limit) * 0.5f;
				// The existing anchor offsets are kept and only shifted, as in the width branch.
				thisWidget.bottomAnchor.Set(0, thisWidget.bottomAnchor.absolute + resizeOffset);
				thisWidget.topAnchor.Set(1, thisWidget.topAnchor.absolute - resizeOffset);
			}
		}
	}

    private enum Constrain {
        Width,
        Height,
    }
}
