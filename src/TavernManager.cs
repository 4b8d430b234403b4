/*
 * Holds the tavern's model, view and controller as serialized references and exposes them
 * read-only, so every TavernElement reaches the others through its manager.
 */
using UnityEngine;

public class TavernManager : MonoBehaviour
{
    [SerializeField] private TavernModel _model;
    [SerializeField] private TavernView _view;
    [SerializeField] private TavernController _controller;

    #region Properties
    public TavernModel model
    {
        get
        {
            return _model;
        }
    }

    public TavernView view
    {
        get
        {
            return _view;
        }
    }

    public TavernController controller
    {
        get
        {
            return _controller;
        }
    }
    #endregion
}
