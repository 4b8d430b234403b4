/*
 * Gives components a lazily found, cached reference to the scene's BlacksmithManager.
 */
using UnityEngine;

public class BlacksmithElement : MonoBehaviour {
	BlacksmithManager _manager;
	public BlacksmithManager manager {
		get {
			if (_manager == null) {
				_manager = FindObjectOfType<BlacksmithManager>();
			}
			return _manager;
		}
	}
}
