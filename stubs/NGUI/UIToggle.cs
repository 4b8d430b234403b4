// Stand-in for NGUI's UIToggle: an on/off value with onChange; a tap ("OnClick" message) flips it. Toggles of one
// non-zero group are tabs: turning one on turns the others off, and the one that is on stays on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public int group;

	bool mValue;

	public bool value { get { return mValue; } set { if (group == 0 || value) Set(value, true); } }

	// Changes the value; with notify, runs onChange with UIToggle.current set to this toggle.
	public void Set(bool state, bool notify = true)
	{
		if (mValue == state) return;
		if (state && group != 0)
			foreach (UIToggle other in FindObjectsOfType<UIToggle>())
				if (other != this && other.group == group) other.Set(false, notify);
		mValue = state;
		if (!notify) return;
		UIToggle previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = previous;
		}
	}

	void OnClick()
	{
		Collider col = GetComponent<Collider>();
		if (!enabled || (col != null && !col.enabled)) return;
		value = !mValue;
	}
}
