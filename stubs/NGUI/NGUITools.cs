// Stand-in for NGUI's NGUITools: AddChild, SetActive and Destroy.
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, at local zero with unit scale, on the parent's layer. The copy is made
	// before it is put under the parent, so it wakes even where the parent is inactive.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		if (parent != null) t.SetParent(parent.transform, false);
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
