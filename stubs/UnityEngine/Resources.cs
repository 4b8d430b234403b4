// Stand-in for Unity's Resources: each path is a prefab setup the host registers; the result is built once, as an asset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Func<Object>> setups = new Dictionary<string, Func<Object>>();
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static void Register(string path, Func<Object> setup) { setups[path] = setup; cache.Remove(path); }

		public static Object Load(string path)
		{
			if (cache.TryGetValue(path, out var o) && o) return o;
			if (!setups.TryGetValue(path, out var setup)) return null;
			Engine.assetDepth++;
			var scope = Engine.BeginScope();
			try
			{
				o = setup();
				Placeholders.Fill(scope);
			}
			finally { Engine.EndScope(true); Engine.assetDepth--; }
			cache[path] = o;
			return o;
		}
		public static Object Load(string path, Type systemTypeInstance) { return As(Load(path), systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return As(Load(path), typeof(T)) as T; }
		// Every registered asset in the folder, in path order.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return setups.Keys.Where(k => k.StartsWith(path + "/")).OrderBy(k => k, StringComparer.Ordinal).ToList()
				.Select(Load<T>).Where(o => o != null).ToArray();
		}

		static Object As(Object o, Type type)
		{
			if (o == null) return null;
			if (type.IsInstanceOfType(o)) return o;
			if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			if (o is Component c && type == typeof(GameObject)) return c.gameObject;
			return null;
		}

		/// <summary>
		/// Completes at once with progress 1 and unloads nothing, unlike Unity, which frees
		/// unreferenced assets over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true, progressValue = 1f }; }
	}
}
