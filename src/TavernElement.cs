/*
 * Lets derived tavern components reach the scene's TavernManager, found on first use and then
 * cached.
 */
using UnityEngine;

public class TavernElement : MonoBehaviour {
    private TavernManager _manager;
    public TavernManager manager {
        get {
            if (_manager == null) {
                _manager = FindObjectOfType<TavernManager>();
            }
            return _manager;
        }
    }
}
