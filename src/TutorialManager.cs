/*
 * Singleton holding the TutorialController whose Step the tutorial handlers call.
 */
using UnityEngine;
using com.zaltelio.standards;

public class TutorialManager : Singleton<TutorialManager>
{

    public TutorialController controller;

}
