// Stand-in for NGUI's UIInput: the typed value (shown on its label) and onSubmit; the player types with value + Submit().
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (label != null) label.text = mValue;
		}
	}

	public bool isSelected { get; set; }

	// Runs onSubmit with UIInput.current set to this input.
	public void Submit()
	{
		UIInput previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = previous;
		}
	}
}
