using UnityEngine;

namespace com.zaltelio.standards
{
	/// <summary>
	/// One live instance of T, kept across scene loads. Instance (alias I) returns the registered
	/// instance while it is alive; otherwise it finds one in the loaded objects, or creates a new
	/// object named after T. A pre-built instance registers itself in Awake, and any later copy
	/// destroys its own object.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				// A destroyed instance compares equal to null, so it is replaced here.
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(_instance.transform.root.gameObject);
				}
				return _instance;
			}
		}

		public static T I
		{
			get { return Instance; }
		}

		protected virtual void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
				DontDestroyOnLoad(transform.root.gameObject);
			}
			else if (_instance != this)
			{
				Destroy(gameObject);
			}
		}
	}
}
