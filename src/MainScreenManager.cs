/*
 * Holds the model and view controller that screen elements reach through manager.
 */
using UnityEngine;
using Game.Backend;

public class MainScreenManager : MonoBehaviour
{
    public MainScreenModel model;
    public MainScreenViewController mainViewController;
}
