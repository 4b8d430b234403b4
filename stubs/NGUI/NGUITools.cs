// Stand-in for NGUI's NGUITools: AddChild, SetActive and Destroy.
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, at local zero with unit scale, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform) : (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		if (parent != null) go.layer = parent.layer;
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	// A GameObject is taken out of its parent first, so grids and tables stop counting it at once.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}
