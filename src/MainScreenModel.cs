/*
 * Finds the GameSparksConnection on Start, then starts the view's setup. SceneNames supplies each
 * scene button's target by index, and OnDisable clears every Facebook-connected subscriber at
 * once.
 */
using UnityEngine;
using Game.Backend;

public class MainScreenModel : MainScreenElement
{
    private string[] sceneNames = new string[8] { "Shop", SceneLoader.sceneDeckScreen, SceneLoader.sceneGameplay, SceneLoader.sceneTavern, SceneLoader.sceneBlacksmith, SceneLoader.sceneCaravan, "Events", "Exit" };

    public GameSparksConnection GameSparksConnection { get; private set; }
    public string[] SceneNames { get { return sceneNames; } }

    private void OnDisable()
    {
        if (GameSparksConnection != null)
        {
            GameSparksConnection.OnFacebookConnected = null;
        }
    }

    private void Start()
    {
        GameSparksConnection = FindObjectOfType<GameSparksConnection>();
        manager.mainViewController.SetupMainScreen();
    }
}
