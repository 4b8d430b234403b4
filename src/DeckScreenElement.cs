/*
 * Gives deck-screen components a manager property that finds the scene's DeckScreenManager on
 * first access and caches it for later calls.
 */
using UnityEngine;

public class DeckScreenElement : MonoBehaviour {
    private DeckScreenManager _manager;

    public DeckScreenManager manager
    {
        get
        {
            if (_manager == null)
            {
                _manager = FindObjectOfType<DeckScreenManager>();
            }
            return _manager;
        }
    }
}
