// Stand-in for Unity's player loop: the Host API the start program drives, and the engine's object registry and frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Every frame advances time by exactly this step, unlike Unity, where the time between
		/// frames follows real time.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static event Action Resetting;

		public static void Reset(string persistentDataPath)
		{
			Engine.Clear();
			Application.persistentDataPath = persistentDataPath;
			Directory.CreateDirectory(persistentDataPath);
			PlayerPrefs.Load();
			QuitRequested = false;
			Reachable(true);
			Resetting?.Invoke();
		}

		public static void Frame() { Engine.Frame(); }
		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < n; i++) Engine.Frame();
		}
		public static void Later(Action action) { Engine.later.Enqueue(action); }
		public static IEnumerable<GameObject> Roots
		{
			get
			{
				var list = new List<GameObject>();
				foreach (var g in Engine.objects) if (g.tr.parentT == null && !g.destroyed && !g.isAsset) list.Add(g);
				return list;
			}
		}
		public static bool QuitRequested { get; internal set; }

		// Input for the next frames: the one touch in a phase at a screen point, a key or mouse button pressed (held until
		// released), the mouse pointer.
		public static void Touch(TouchPhase phase, Vector2 position)
		{
			Input.touches.Clear();
			Input.touches.Add(new Touch { phase = phase, position = position });
		}
		public static void Press(string key) { Input.held.Add(key); Input.pressed.Add(key); }
		public static void Release(string key) { Input.held.Remove(key); }
		public static void Pointer(Vector3 position) { Input.mousePosition = position; }
		// The device's network, as Application.internetReachability reports it.
		public static void Reachable(bool on) { Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		// What a ray from the screen hit, as the input reads it: the object's collider at its position.
		public static RaycastHit HitOn(GameObject go)
		{
			return new RaycastHit { collider = go.GetComponent<Collider>(), point = go.transform.position };
		}
	}

	internal static class Engine
	{
		static int idCounter;
		internal static int NextId() { return ++idCounter; }

		internal const double Eps = 1e-5;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly Queue<Action> later = new Queue<Action>();
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action> sceneSetups = new Dictionary<string, Action>();
		internal static readonly Stack<Scope> scopes = new Stack<Scope>();
		internal static int assetDepth;
		internal static int frameCount;
		internal static double time, unscaledTime;
		internal static float timeScale = 1f;
		internal static bool inFrame, inEndOfFrame;
		static int sceneHandle;
		internal static Scene activeScene = new Scene("", 0);

		internal sealed class Scope
		{
			public readonly List<GameObject> gos = new List<GameObject>();
			public readonly List<Component> comps = new List<Component>();
		}
		internal sealed class InvokeEntry
		{
			public MonoBehaviour owner; public string method; public double due; public float repeat;
		}

		internal static void Clear()
		{
			foreach (var g in objects) g.destroyed = true;
			foreach (var c in comps) c.destroyed = true;
			objects.Clear(); comps.Clear(); later.Clear(); destroys.Clear(); invokes.Clear(); loads.Clear(); scopes.Clear();
			Coroutines.all.Clear();
			Input.touches.Clear(); Input.held.Clear(); Input.pressed.Clear();
			Resources.cache.Clear();
			SceneManager.ClearHandlers();
			assetDepth = 0; frameCount = 0; time = 0; unscaledTime = 0; timeScale = 1f; inFrame = false; inEndOfFrame = false;
			activeScene = new Scene("", ++sceneHandle);
		}

		// ---- registry ----
		internal static void Created(GameObject g)
		{
			g.isAsset = assetDepth > 0;
			objects.Add(g);
			if (scopes.Count > 0) scopes.Peek().gos.Add(g);
		}
		internal static void Created(Component c)
		{
			comps.Add(c);
			if (!c.go.isAsset && scopes.Count > 0) { c.pendingAwake = true; scopes.Peek().comps.Add(c); }
		}
		internal static Scope BeginScope() { var s = new Scope(); scopes.Push(s); return s; }
		internal static void EndScope(bool asset = false)
		{
			var s = scopes.Pop();
			if (asset) return;
			if (scopes.Count > 0) { scopes.Peek().gos.AddRange(s.gos); scopes.Peek().comps.AddRange(s.comps); return; }
			foreach (var c in s.comps) c.pendingAwake = false;
			foreach (var c in s.comps) Refresh(c);
		}

		internal static bool IsKept(GameObject g) { return g.tr.root.go.kept; }
		internal static Scene SceneOf(GameObject g) { return g.isAsset ? default(Scene) : IsKept(g) ? new Scene("DontDestroyOnLoad", -1) : activeScene; }
		internal static int RootIndex(GameObject g)
		{
			int i = 0;
			foreach (var r in Host.Roots) { if (r == g) return i; i++; }
			return -1;
		}
		internal static List<GameObject> Subtree(Transform t)
		{
			var list = new List<GameObject>();
			AddSubtree(t, list);
			return list;
		}
		static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.go);
			foreach (var c in t.children.ToArray()) AddSubtree(c, list);
		}

		// Removes by reference: Unity's Equals makes every destroyed object equal to every other.
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}
		internal static int IndexRef<T>(List<T> list, T item) where T : class { return list.FindIndex(x => ReferenceEquals(x, item)); }

		internal static void Keep(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (g == null || g.isAsset) return;
			g.tr.root.go.kept = true;
		}

		internal static List<Object> Find(Type type, bool first)
		{
			var list = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (var g in objects)
					if (!g.destroyed && !g.isAsset && g.activeInHierarchy) { list.Add(g); if (first) break; }
				return list;
			}
			foreach (var c in comps)
				if (!c.destroyed && !c.go.isAsset && type.IsInstanceOfType(c) && c.EnabledFlag && c.go.activeInHierarchy)
				{ list.Add(c); if (first) break; }
			return list;
		}

		// ---- lifecycle ----
		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.go == null || c.go.isAsset || c.pendingAwake) return;
			bool active = c.go.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				if (c.destroyed) return;
				active = c.go.activeInHierarchy;
			}
			bool on = active && c.EnabledFlag;
			if (on && !c.onEnabledCalled) { c.onEnabledCalled = true; Call(c, "OnEnable"); }
			else if (!on && c.onEnabledCalled) { c.onEnabledCalled = false; Call(c, "OnDisable"); }
			if (!active && c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
		}
		internal static void RefreshTree(Transform t)
		{
			foreach (var g in Subtree(t))
				foreach (var c in g.components.ToArray()) Refresh(c);
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methodCache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
			methodCache[key] = found;
			return found;
		}

		// Calls a method found by name (0 parameters); a returned IEnumerator runs as a coroutine.
		internal static object Call(Component c, string name)
		{
			var m = FindMethod(c.GetType(), name, 0);
			if (m == null) return null;
			return Invoke(c, m, null);
		}
		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				var r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) { mb.StartCoroutine(e); return null; }
				return r;
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return null;
		}

		internal static void SendMessage(GameObject g, string name, object value)
		{
			foreach (var c in g.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				var t = c.GetType();
				var m = value != null ? (FindMethod(t, name, 1) ?? FindMethod(t, name, 0)) : (FindMethod(t, name, 0) ?? FindMethod(t, name, 1));
				if (m == null) continue;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					var pt = m.GetParameters()[0].ParameterType;
					args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				Invoke(c, m, args);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = time + delay, repeat = repeat });
		}

		// ---- destruction ----
		internal static void DestroyLater(Object obj, float t)
		{
			if ((object)obj == null || obj.destroyed) return;
			destroys.Add(new KeyValuePair<Object, double>(obj, time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject g) DestroyTree(g);
			else if (obj is Transform tr) DestroyTree(tr.go);
			else if (obj is Component c)
			{
				Shutdown(c);
				if (c.awoken) Call(c, "OnDestroy");
				c.destroyed = true;
				RemoveRef(c.go.components, c);
			}
			else obj.destroyed = true;
		}
		static void Shutdown(Component c)
		{
			if (c.onEnabledCalled) { c.onEnabledCalled = false; Call(c, "OnDisable"); }
			if (c is MonoBehaviour mb)
			{
				Coroutines.Stop(mb, x => true);
				invokes.RemoveAll(i => i.owner == mb);
			}
		}
		static void DestroyTree(GameObject root)
		{
			var all = Subtree(root.tr);
			foreach (var g in all) foreach (var c in g.components.ToArray()) Shutdown(c);
			foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
			foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			if (root.tr.parentT != null) RemoveRef(root.tr.parentT.children, root.tr);
		}

		// ---- scenes ----
		internal static AsyncOperation RequestLoad(string name, bool async)
		{
			var op = new AsyncOperation { sceneName = name, sync = !async };
			loads.Add(op);
			return op;
		}
		static void SwitchScene(string name)
		{
			foreach (var g in objects.ToArray())
				if (!g.destroyed && !g.isAsset && g.tr.parentT == null && !g.kept) DestroyTree(g);
			activeScene = new Scene(name, ++sceneHandle);
			sceneSetups.TryGetValue(name, out var setup);
			if (setup == null) Debug.Log("Scene '" + name + "' has no registered setup: it is empty.");
			var scope = BeginScope();
			try { setup?.Invoke(); }
			catch (Exception ex) { Debug.LogException(ex); }
			Placeholders.Fill(scope);
			EndScope();
			SceneManager.RaiseLoaded(activeScene, LoadSceneMode.Single);
		}

		// ---- the frame ----
		internal static void Frame()
		{
			inFrame = true;
			frameCount++;
			unscaledTime += Host.FrameTime;
			time += Host.FrameTime * timeScale;

			for (int n = later.Count; n > 0 && later.Count > 0; n--)
			{
				var a = later.Dequeue();
				try { a(); } catch (Exception ex) { Debug.LogException(ex); }
			}

			var snap = comps.ToArray();
			foreach (var c in snap)
				if (c is MonoBehaviour && !c.started && Live(c)) { c.started = true; Call(c, "Start"); }
			// FixedUpdate and the physics step run exactly once per frame here, while Unity runs
			// them on their own fixed timestep, zero or more times in a frame.
			foreach (var c in snap) if (c.started && Live(c)) Call(c, "FixedUpdate");
			Physics.Step();
			foreach (var c in snap) if (c.started && Live(c)) Call(c, "Update");

			Coroutines.Tick(false);

			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (time < inv.due - Eps) continue;
				if (inv.repeat >= 0f) inv.due += Math.Max(inv.repeat, Host.FrameTime); else invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}

			foreach (var c in comps.ToArray()) if (c.started && Live(c)) Call(c, "LateUpdate");

			inEndOfFrame = true;
			Coroutines.Tick(true);
			inEndOfFrame = false;

			foreach (var op in loads.ToArray())
			{
				if (!op.sync)
				{
					// An async load advances by a fixed 0.3 each frame and waits at 0.9 until
					// activation is allowed, while Unity's progress follows the actual loading
					// work.
					op.progressValue = Math.Min(0.9f, op.progressValue + 0.3f);
					if (op.progressValue < 0.9f - 1e-4f || !op.allowSceneActivation) continue;
				}
				loads.Remove(op);
				SwitchScene(op.sceneName);
				op.progressValue = 1f;
				op.done = true;
			}

			// After the scene loads, so that an object destroyed in its Awake or OnEnable never starts.
			while (true)
			{
				var due = destroys.FindAll(d => d.Value <= time + Eps);
				if (due.Count == 0) break;
				destroys.RemoveAll(d => d.Value <= time + Eps);
				foreach (var d in due) DestroyNow(d.Key);
			}

			Input.EndFrame();
			objects.RemoveAll(g => g.destroyed);
			comps.RemoveAll(c => c.destroyed);
			destroys.RemoveAll(d => d.Key.destroyed);
			inFrame = false;
		}
		static bool Live(Component c) { return !c.destroyed && c.onEnabledCalled && !c.go.isAsset; }
	}
}
