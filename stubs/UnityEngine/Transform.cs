// Stand-in for Unity's Transform and RectTransform: the object tree, sibling order, local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		// Used when a RectTransform takes this transform's place on its object.
		internal void Replace(Transform old)
		{
			var g = old.go;
			localPos = old.localPos; localRot = old.localRot; localScl = old.localScl;
			parentT = old.parentT;
			if (parentT != null) parentT.children[Engine.IndexRef(parentT.children, old)] = this;
			foreach (var c in old.children) { children.Add(c); c.parentT = this; }
			old.children.Clear();
			g.components[Engine.IndexRef(g.components, old)] = this;
			go = g; g.tr = this;
			old.destroyed = true;
			Engine.Created(this);
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
		public Vector3 InverseTransformVector(Vector3 v) { return Div(Quaternion.Inverse(rotation) * v, lossyScale); }
		static Vector3 Div(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d.magnitude > 0f) rotation = Quaternion.LookRotation(d);
		}
		public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentT)) return;
			for (var p = parent; p != null; p = p.parentT) if (p == this) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			if (parentT != null) Engine.RemoveRef(parentT.children, this);
			parentT = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				localScl = parent == null ? ws : Div(ws, parent.lossyScale);
			}
			Engine.RefreshTree(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public int GetSiblingIndex() { return parentT == null ? Engine.RootIndex(go) : Engine.IndexRef(parentT.children, this); }
		public void SetSiblingIndex(int index)
		{
			// On a root object this stub changes nothing, unlike Unity, which reorders the object
			// among the scene's root objects.
			if (parentT == null) return;
			Engine.RemoveRef(parentT.children, this);
			parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Reads and writes the local position directly, ignoring anchors, unlike Unity, where it
		/// is measured from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	}

	public sealed class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The camera is ignored and the screen point is used as a world point, and the result
			// is always true, unlike Unity, which projects through the camera and returns false
			// when the ray misses the rectangle's plane.
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}
	}
}
