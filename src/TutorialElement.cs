/*
 * Finds the scene's TutorialManager the first time manager is read and caches it, searching again
 * for as long as none is found.
 */
using UnityEngine;

public class TutorialElement : MonoBehaviour
{

    private TutorialManager _manager;

    public TutorialManager manager
    {
        get
        {
            if (_manager == null)
                _manager = GameObject.FindObjectOfType<TutorialManager>();

            return _manager;
        }
    }

}
