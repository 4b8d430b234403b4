// Stand-in for Unity's serialization as Instantiate uses it, and for the blank placeholders a scene file would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Engine-side state lives on these types; their fields are never copied.
		internal static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var m = new Dictionary<Object, Object>();
				CopyFields(original, copy, original.GetType(), m, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			Engine.BeginScope();
			GameObject root;
			try
			{
				root = CloneTree(src, map);
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component oc && !(pair.Key is Transform))
						CopyFields(oc, pair.Value, oc.GetType(), map, 0);
				root.name = src.name + "(Clone)";
				var rt = root.tr;
				if (parent != null)
				{
					if (worldStays) { rt.SetParent(parent, true); rt.position = src.tr.position; rt.rotation = src.tr.rotation; }
					else rt.SetParent(parent, false);
				}
				if (position.HasValue) rt.position = position.Value;
				if (rotation.HasValue) rt.rotation = rotation.Value;
			}
			finally { Engine.EndScope(); }
			return original is Component ? map[original] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name);
			g.activeFlag = src.activeFlag;
			g.tag = src.tag;
			g.layer = src.layer;
			if (src.tr is RectTransform srt) { var r = (RectTransform)g.AddComponent(typeof(RectTransform)); r.sizeDelta = srt.sizeDelta; r.pivot = srt.pivot; }
			g.tr.localPosition = src.tr.localPosition;
			g.tr.localRotation = src.tr.localRotation;
			g.tr.localScale = src.tr.localScale;
			map[src] = g;
			map[src.tr] = g.tr;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(copy);
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
			}
			foreach (var child in src.tr.children)
			{
				var cc = CloneTree(child.go, map);
				cc.tr.SetParent(g.tr, false);
			}
			return g;
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
			if (IsList(t)) return Copyable(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (var t = type; !IsEngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					// Unlike Unity, which copies only public fields and ones marked
					// SerializeField, every instance field that is not NonSerialized, readonly or
					// const is copied here, private ones included.
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral || !Copyable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
				}
		}

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null string, array, list or serializable-class value stays null in the copy, where
			// Unity's serializer would give the clone an empty one.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 7) return null;
			if (v is Array a)
			{
				var et = t.GetElementType();
				var copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (IsList(t))
			{
				var et = t.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) copy.Add(CopyValue(x, et, map, depth + 1));
				return copy;
			}
			if (IsSerializableClass(t))
			{
				var copy = New(t);
				CopyFields(v, copy, t, map, depth + 1);
				return copy;
			}
			return v;
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}

	// Fills every null serialized field of the game's own components with a blank placeholder named after the field:
	// engine and library objects, strings, arrays, lists and serializable classes.
	internal static class Placeholders
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 3;

		internal static void Fill(Engine.Scope scope)
		{
			var depth = new Dictionary<GameObject, int>();
			for (int i = 0; i < scope.gos.Count; i++)
			{
				var g = scope.gos[i];
				if (g.destroyed) continue;
				int d = depth.TryGetValue(g, out var dd) ? dd : 0;
				foreach (var c in g.components.ToArray())
					if (!c.destroyed && !(c is Transform)) FillObject(c, c.GetType(), g, d, depth, 0);
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static void FillObject(object target, Type type, GameObject host, int goDepth, Dictionary<GameObject, int> depth, int classDepth)
		{
			for (var t = type; !Cloner.IsEngineBase(t); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly) break; // only the game's own fields
				foreach (var f in t.GetFields(Fields))
				{
					if (!Serialized(f)) continue;
					var cur = f.GetValue(target);
					if (cur == null)
					{
						var v = Blank(f.FieldType, f.Name, host, goDepth, depth, classDepth);
						if (v != null) f.SetValue(target, v);
					}
					else if (classDepth < MaxDepth && !(cur is string) && !(cur is Object))
					{
						// Values the setup gave: fill their own null fields too.
						if (Cloner.IsSerializableClass(cur.GetType())) FillObject(cur, cur.GetType(), host, goDepth, depth, classDepth + 1);
						else if (cur is IList list && !cur.GetType().IsValueType)
							foreach (var x in list)
								if (x != null && Cloner.IsSerializableClass(x.GetType())) FillObject(x, x.GetType(), host, goDepth, depth, classDepth + 1);
					}
				}
			}
		}

		static object Blank(Type ft, string name, GameObject host, int goDepth, Dictionary<GameObject, int> depth, int classDepth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			// The game's own components are wired by the setups: a blank one would be a second, empty instance.
			if (ft.IsAbstract || ft.IsInterface || (typeof(Component).IsAssignableFrom(ft) && ft.Assembly != typeof(Object).Assembly)) return null;
			// Unity leaves an unassigned reference null; here a child GameObject named after the
			// field is made under the host, and the component is added to it, until MaxDepth
			// levels of such children are reached.
			if (typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject))
			{
				if (goDepth >= MaxDepth) return null;
				var child = new GameObject(name);
				child.tr.SetParent(host.tr, false);
				depth[child] = goDepth + 1;
				if (ft == typeof(GameObject)) return child;
				if (ft == typeof(Transform)) return child.tr;
				return child.AddComponent(ft);
			}
			if (typeof(Object).IsAssignableFrom(ft))
			{
				var o = (Object)Activator.CreateInstance(ft, true);
				o.name = name;
				if (classDepth < MaxDepth) FillObject(o, ft, host, goDepth, depth, classDepth + 1);
				return o;
			}
			if (Cloner.IsSerializableClass(ft) && classDepth < MaxDepth)
			{
				var o = Cloner.New(ft);
				FillObject(o, ft, host, goDepth, depth, classDepth + 1);
				return o;
			}
			return null;
		}
	}
}
