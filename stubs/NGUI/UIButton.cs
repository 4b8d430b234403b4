// Stand-in for NGUI's UIButton: isEnabled and onClick; a tap is the "OnClick" message (or a call to OnClick()).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mIsEnabled = true;

	// False while the component or the object's collider, if any, is disabled; setting it also switches that collider.
	public virtual bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return enabled && mIsEnabled && (col == null || col.enabled);
		}
		set
		{
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	// The tap: runs onClick with UIButton.current set to this button, when the button is enabled.
	public void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}
}
