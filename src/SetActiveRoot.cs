/*
 * Lets UI events show or hide this object through two parameterless methods.
 */
using UnityEngine;

public class SetActiveRoot : MonoBehaviour
{
	public void EnableRoot()
	{
		gameObject.SetActive (true);
	}

	public void DisableRoot()
	{
		gameObject.SetActive (false);
	}
}
