// Stand-in for NGUI's TweenScale: tweens the local scale.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	/// <summary>
	/// No parent UITable is repositioned here; NGUI's TweenScale can do that through updateTable.
	/// </summary>
	protected override void OnUpdate(float f)
	{
		value = new Vector3(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration, 0f);
		comp.from = comp.value;
		comp.to = scale;
		comp.EndNowIfInstant();
		return comp;
	}
}
