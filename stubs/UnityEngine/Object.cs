// Stand-in for Unity's UnityEngine.Object: Unity null, Instantiate, Destroy, DontDestroyOnLoad, FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal readonly int id = Engine.NextId();
		internal bool destroyed;
		string objectName = "";

		public string name
		{
			get { return this is Component c ? (c.go != null ? c.go.name : objectName) : objectName; }
			set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value ?? ""; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other)
		{
			if (other == null) return !Alive(this);
			return other is Object o && this == o;
		}

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object exists) { return Alive(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool ax = Alive(x), ay = Alive(y);
			if (!ax || !ay) return ax == ay;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, false, position, rotation); }

		public static void Destroy(Object obj) { Engine.DestroyLater(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.DestroyLater(obj, t); }
		public static void DontDestroyOnLoad(Object target) { Engine.Keep(target); }

		public static T FindObjectOfType<T>() where T : Object { return (T)Engine.Find(typeof(T), true).Find(o => true); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }
	}

	// Unity's asset types that src only holds references to.
	public class ScriptableObject : Object
	{
	}
	/// <summary>
	/// Sprite has no members here, unlike Unity's, which carries its texture, rect and pivot.
	/// </summary>
	public sealed class Sprite : Object { }
	public sealed class AudioClip : Object { }
}
