// Stand-in for Unity's small services and built-in components: Application, Debug, Time, Input, PlayerPrefs, SystemInfo, Physics (rays and triggers), attributes, Camera, Animator, colliders, renderers, particles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, German = 15, Portuguese = 28, Russian = 30, Spanish = 34 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum CollisionFlags { None = 0 }
	public enum KeyCode { Escape = 27, A = 97 }
	public enum TouchPhase { Began, Moved, Ended }

	public sealed class Application
	{
		/// <summary>
		/// Always Android, whatever machine runs this stub; Unity reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always English here; Unity reads the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get; internal set; }
		public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public class Time
	{
		public static float deltaTime { get { return Host.FrameTime * Engine.timeScale; } }
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	// The device's input, as the start program sets it through Host: one touch, held keys, and the keys and mouse
	// buttons pressed on this frame.
	public sealed class Input
	{
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly HashSet<string> held = new HashSet<string>();
		internal static readonly HashSet<string> pressed = new HashSet<string>();

		public static int touchCount { get { return touches.Count; } }
		public static Vector3 mousePosition { get; internal set; }
		public static Touch GetTouch(int index) { return touches[index]; }
		// Keys stand for the axes: a and d for Horizontal, s and w for Vertical.
		public static float GetAxis(string axisName)
		{
			// Unlike Unity, the value jumps straight to -1, 0 or 1 with no smoothing, and the
			// arrow keys are not read. An axis name other than Horizontal or Vertical gives 0,
			// where Unity throws.
			if (axisName == "Horizontal") return (GetKey("d") ? 1f : 0f) - (GetKey("a") ? 1f : 0f);
			if (axisName == "Vertical") return (GetKey("w") ? 1f : 0f) - (GetKey("s") ? 1f : 0f);
			return 0f;
		}
		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains("mouse " + button); }

		// After a frame: a new touch is held on, an ended one is gone, and presses are over.
		internal static void EndFrame()
		{
			for (int i = touches.Count - 1; i >= 0; i--)
			{
				if (touches[i].phase == TouchPhase.Ended) touches.RemoveAt(i);
				else touches[i] = new Touch { phase = TouchPhase.Moved, position = touches[i].position };
			}
			pressed.Clear();
		}
	}

	// Kept as JSON in persistentDataPath/PlayerPrefs.json, written on every change.
	public sealed class PlayerPrefs
	{
		sealed class Data
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Data data;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) ?? new Data() : new Data();
		}
		static Data D { get { if (data == null) Load(); return data; } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return D.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue) { return D.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		/// <summary>
		/// Each set writes the whole file at once; Unity keeps changes in memory until Save or a
		/// normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { DeleteKey(key); D.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { DeleteKey(key); D.strings[key] = value ?? ""; Save(); }
		static void DeleteKey(string key) { D.ints.Remove(key); D.strings.Remove(key); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(D));
		}
	}

	public sealed class SystemInfo
	{
		/// <summary>
		/// A fixed identifier, the same on every run; Unity gives one per device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
		public static string operatingSystem { get { return "Linux (stand-in player)"; } }
	}

	// Box colliders for rays and character controllers for triggers; nothing blocks a move.
	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// The nearest box in front of the ray, triggers too (Unity's default); a box the ray starts in is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			float best = float.PositiveInfinity;
			foreach (var c in Colliders())
			{
				float d = c is BoxCollider box ? box.Distance(ray) : -1f;
				if (d >= 0f && d < best) { best = d; hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * d }; }
			}
			return hitInfo.collider != null;
		}

		// The physics step after FixedUpdate: a character controller that comes to overlap a trigger's box sends
		// OnTriggerEnter to the trigger's object and to its own, each with the other collider.
		internal static void Step()
		{
			var all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var mover in all)
				if (mover is CharacterController)
					foreach (var trigger in all)
						if (trigger.isTrigger && trigger.gameObject != mover.gameObject && Overlap(mover, trigger)) now.Add((mover, trigger));
			// Only entering is reported here; Unity also sends OnTriggerStay and OnTriggerExit,
			// which this stub never sends.
			foreach (var (mover, trigger) in now)
			{
				if (touching.Contains((mover, trigger))) continue;
				trigger.gameObject.SendMessage("OnTriggerEnter", mover);
				mover.gameObject.SendMessage("OnTriggerEnter", trigger);
			}
			touching = now;
		}

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (var c in Engine.comps)
				if (c is Collider col && !c.destroyed && !c.go.isAsset && col.enabled && c.go.activeInHierarchy) list.Add(col);
			return list;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = a.transform.position - b.transform.position, e = a.Extents + b.Extents;
			return Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y && Math.Abs(d.z) < e.z;
		}
	}

	// ---- attributes ----
	public class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	// ---- built-in components ----
	public sealed class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		// The screen is 1280 x 720 pixels with (0, 0) at the bottom left, seen in Unity's default perspective (60 degrees high).
		const float ScreenWidth = 1280f, ScreenHeight = 720f, FieldOfView = 60f;
		/// <summary>
		/// Uses the fixed screen size and field of view above, not the real screen size and this
		/// camera's own fieldOfView as Unity does.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float h = (float)Math.Tan(FieldOfView / 2f * Mathf.Deg2Rad), w = h * ScreenWidth / ScreenHeight;
			var dir = new Vector3((pos.x / ScreenWidth * 2f - 1f) * w, (pos.y / ScreenHeight * 2f - 1f) * h, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public string currentState { get; private set; }
		/// <summary>
		/// Only records the state name; unlike Unity, no animation plays and no state machine runs.
		/// </summary>
		public void Play(string stateName) { currentState = stateName; }
		public void SetBool(string name, bool value) { bools[name] = value; }
	}

	public sealed class Canvas : Behaviour { public int sortingOrder { get; set; } }

	public sealed class CanvasRenderer : Component
	{
		float alpha = 1f;
		public void SetAlpha(float alpha) { this.alpha = alpha; }
		public float GetAlpha() { return alpha; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		// Half the size of the world box around the collider, centred on its object.
		internal virtual Vector3 Extents { get { return Vector3.zero; } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 Extents
		{
			get
			{
				var e = Vector3.Scale(transform.lossyScale, size) * 0.5f;
				var r = transform.rotation;
				return Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
			}
		}
		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		// How far along the ray it enters the box (in the box's own space); -1 when it misses or starts inside.
		internal float Distance(Ray ray)
		{
			Vector3 lo = transform.InverseTransformPoint(ray.origin), ld = transform.InverseTransformVector(ray.direction);
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, e = { size.x / 2f, size.y / 2f, size.z / 2f };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0f) { if (Math.Abs(o[i]) > e[i]) return -1f; continue; }
				float a = (-e[i] - o[i]) / d[i], b = (e[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			return near <= far && near >= 0f ? near : -1f;
		}
	}
	// Unity's default capsule (2 high, 0.5 round) on the object's position; it moves freely, nothing blocks it.
	public class CharacterController : Collider
	{
		internal override Vector3 Extents { get { return new Vector3(0.5f, 1f, 0.5f); } }
		public CollisionFlags Move(Vector3 motion) { transform.position = transform.position + motion; return CollisionFlags.None; }
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}
	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class ParticleSystem : Component
	{
		MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
		public MainModule main { get { return new MainModule(this); } }
		/// <summary>
		/// Empty: unlike Unity, no particles are emitted or cleared.
		/// </summary>
		public void Play() { }
		public void Stop() { }

		public struct MainModule
		{
			readonly ParticleSystem owner;
			internal MainModule(ParticleSystem owner) { this.owner = owner; }
			public MinMaxGradient startColor { get { return owner.startColorValue; } set { owner.startColorValue = value; } }
		}
		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) { this.color = color; }
		}
	}
}
