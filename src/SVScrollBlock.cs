/*
 * Limits how far a scroll view moves upward, using a threshold measured once after layout;
 * CheckThreshold trims a proposed move so adding it does not pass that threshold.
 */
using System.Collections;
using UnityEngine;

public class SVScrollBlock : MonoBehaviour
{
	[SerializeField]
	private UIWidget container;
	
	private UIPanel sViewPanel;
	private UITable table;
	
	private float threshold;
	public float Threshold { get { return this.threshold; } }

	private void Start()
	{
		this.sViewPanel = base.gameObject.GetComponent<UIPanel>();
		this.table = base.gameObject.GetComponentInChildren<UITable>();
		StartCoroutine(InitSetup());
	}

	private IEnumerator InitSetup()
	{
		// Waiting for the frame end lets the table settle before measuring; until then threshold
		// is 0.
		yield return new WaitForEndOfFrame();
		this.table.transform.localPosition = Vector3.zero;
		this.table.Reposition();
		this.threshold = this.container.height - this.sViewPanel.height;
	}

	public Vector3 CheckThreshold(Vector3 _diff)
	{
		Vector3 result = _diff;
		if (base.transform.localPosition.y + _diff.y > this.threshold)
		{
			// For example threshold 400, y 350 and a move of 100 return 50.
			result.y = this.threshold - base.transform.localPosition.y;
		}
		return result;
	}
}
