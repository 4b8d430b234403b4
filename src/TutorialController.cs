using UnityEngine;

/// <summary>
/// Runs the guided tutorials: the first-play tutorial and the later hero and card upgrade ones.
/// The part is stored in TutorialData; Step advances within the current part.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public TutorialArena tutorialArena = new TutorialArena();
	public GameObject HandPanel;

	private int _step;

	public int CurrentTutorialPart
	{
		get { return LocalSaveData.TutorialData.TutorialPart; }
	}

	/// <summary>
	/// Starts a tutorial unless one is running. The upgrade tutorials are shown only once.
	/// </summary>
	public void Init(bool isFirstPlay, bool isHeroUpgrade, bool isCardUpgrade = false)
	{
		if (Modals.Instance.HasInitTutorial)
			return;

		Modals.Instance.HasInitTutorial = true;
		_step = 0;
		if (isHeroUpgrade)
			LocalSaveData.TutorialData.CanShowTutorialHeroUpgrade = false;
		if (isCardUpgrade)
			LocalSaveData.TutorialData.CanShowTutorialCardUpgrade = false;
	}

	public void ChangeTutorialPart()
	{
		LocalSaveData.TutorialData.TutorialPart = CurrentTutorialPart + 1;
		_step = 0;
	}

	public void Step()
	{
		_step++;
	}
}
