/*
 * Holds inspector references to the deck screen's model, view and controller and exposes them
 * read-only, so the screen's components reach one another through this object.
 */
using com.zaltelio.standards;
using UnityEngine;

public class DeckScreenManager : MonoBehaviour {
    [SerializeField] private DeckScreenModel _model;

    [SerializeField] private DeckScreenView _view;

    [SerializeField] private DeckScreenController _controller;

    public DeckScreenModel model { get { return _model; } }

    public DeckScreenView view { get { return _view; } }

    public DeckScreenController controller { get { return _controller; } }
}
