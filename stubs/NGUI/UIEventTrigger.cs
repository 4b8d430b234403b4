// Stand-in for NGUI's UIEventTrigger: runs the delegates a scene wires to the press, release, drag-over and drag-out
// messages that NGUI sends to the object.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onDragOver = new List<EventDelegate>();
	public List<EventDelegate> onDragOut = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		EventDelegate.Execute(pressed ? onPress : onRelease);
	}

	void OnDragOver(GameObject go)
	{
		EventDelegate.Execute(onDragOver);
	}

	void OnDragOut(GameObject go)
	{
		EventDelegate.Execute(onDragOut);
	}
}
