/*
 * Gives subclasses a CaravanManager that is looked up in the scene on first use and cached
 * afterwards.
 */
using UnityEngine;

public class CaravanElement : MonoBehaviour {

    private CaravanManager _manager;
    public CaravanManager manager {
        get {
            if (_manager == null)
                _manager = FindObjectOfType<CaravanManager>();

            return _manager;
        }
    }
}
