/*
 * Gives subclasses a manager property that finds the scene's MainScreenManager on first use and
 * caches it.
 */
using UnityEngine;

public class MainScreenElement : MonoBehaviour
{
    private MainScreenManager _manager;
    public MainScreenManager manager
    {
        get {
            if (_manager == null) {
                _manager = FindObjectOfType<MainScreenManager>();
            }
            return _manager;
        }
    }
}
