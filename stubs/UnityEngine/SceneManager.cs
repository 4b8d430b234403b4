// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are setups the host registers by name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Only Single is defined here, while Unity's enum also has Additive.
	/// </summary>
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		readonly string sceneName;
		readonly int sceneHandle;
		internal Scene(string name, int handle) { sceneName = name; sceneHandle = handle; }
		public string name { get { return sceneName; } }
		public int handle { get { return sceneHandle; } }
		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			foreach (var g in Host.Roots) if (g.scene.handle == sceneHandle) list.Add(g);
			return list.ToArray();
		}
	}

	public class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void Register(string sceneName, Action setup) { Engine.sceneSetups[sceneName] = setup; }
		public static Scene GetActiveScene() { return Engine.activeScene; }
		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName, false); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoad(sceneName, true); }

		internal static void ClearHandlers() { sceneLoaded = null; }
		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
		{
			var h = sceneLoaded;
			if (h == null) return;
			foreach (UnityAction<Scene, LoadSceneMode> d in h.GetInvocationList())
			{
				try { d(scene, mode); } catch (Exception ex) { Debug.LogException(ex); }
			}
		}
	}
}
