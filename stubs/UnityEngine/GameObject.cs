// Stand-in for Unity's GameObject: components, active state, tag, messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool kept;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Created(this);
			tr = new Transform();
			Attach(tr);
			foreach (var t in components) AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			Engine.Created(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as the tag here, while Unity throws for a tag that is not defined in
		/// the project.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = value; } }
		public bool CompareTag(string tag) { return tagValue == tag; }
		public Scene scene { get { return Engine.SceneOf(this); } }

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (var t = tr; t != null; t = t.parentT)
					if (!t.go.activeFlag) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			Engine.RefreshTree(tr);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return tr;
			if (componentType == typeof(RectTransform))
			{
				if (tr is RectTransform rt) return rt;
				var r = new RectTransform();
				r.Replace(tr);
				return r;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(tr, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.go.activeInHierarchy) return;
			foreach (var c in t.go.components) if (!c.destroyed && c is T x) list.Add(x);
			foreach (var child in t.children.ToArray()) Collect(child, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parentT)
			{
				if (!t.go.activeInHierarchy) continue;
				var c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// A component without the named method is skipped silently here, while Unity's default
		/// RequireReceiver option logs an error when no component receives the message.
		/// </summary>
		public void SendMessage(string methodName, object value = null) { Engine.SendMessage(this, methodName, value); }
		public void BroadcastMessage(string methodName, object parameter = null)
		{
			foreach (var go in Engine.Subtree(tr))
				if (go == this || go.activeInHierarchy) Engine.SendMessage(go, methodName, parameter);
		}
	}
}
