/*
 * Looks up tagText in Localization and shows a tooltip at the object's position, falling back to
 * the raw tag when the lookup returns nothing.
 */
using UnityEngine;

[RequireComponent(typeof (BoxCollider))]
public class ButtonShowTooltip : MonoBehaviour {
	
	public string tagText;

    public void OnClickTooltip()
	{
		OnClick();
	}


	void OnClick(){
        string description = Localization.Get(tagText);
        Modals.ShowTooltip(string.IsNullOrEmpty(description) ? tagText : description, transform.position);
	}
}
