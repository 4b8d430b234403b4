using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game.Backend.DataModels;

/// <summary>
/// Runs the guided tutorials: the first-play tutorial and the later hero and card upgrade ones.
/// The part is stored in TutorialData; Step advances within the current part.
/// First play: part 0 is the intro and the Tavern, 1 the Caravan, 2 the Blacksmith, 3 leads to
/// the arena, 4 is the arena's battle and 5 the nickname; 6 means done.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public TutorialArena tutorialArena = new TutorialArena();
	public GameObject HandPanel;

	// The cards of the free booster forged on first play.
	[SerializeField] private List<int> boosterCards = new List<int>();

	private int _step;
	private bool _isHeroUpgrade;
	private bool _isCardUpgrade;

	// The building that each part's town step shows (MainScreenModel.SceneNames order), and its text.
	private readonly int[] partBuildings = { 3, 5, 4, 2 };
	private readonly LangKeys[] partTexts = {
		LangKeys.TutorialTavern, LangKeys.TutorialCaravan, LangKeys.TutorialBlacksmith,
		LangKeys.TutorialArena, LangKeys.None, LangKeys.TutorialNickname
	};

	public int CurrentTutorialPart
	{
		get { return LocalSaveData.TutorialData.TutorialPart; }
	}

	private void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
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
		_isHeroUpgrade = isHeroUpgrade;
		_isCardUpgrade = isCardUpgrade;
		if (isFirstPlay)
		{
			// The title's tap, which reads the balance, does not come in the first play.
			LocalGameData.CurrencyData.Refresh(null);
			// A finished tutorial forced again (the debug test tutorial) starts over.
			if (CurrentTutorialPart > 5)
				LocalSaveData.TutorialData.TutorialPart = 0;
			// Called just before the loading screen reads the scene: a first play stopped in the
			// arena's battle resumes there, any other part in the town.
			SceneLoader.I.LevelLoaderScene = CurrentTutorialPart == 4 ? SceneLoader.sceneGameplay : SceneLoader.sceneMainScreen;
		}
		if (isHeroUpgrade)
		{
			LocalSaveData.TutorialData.CanShowTutorialHeroUpgrade = false;
			Modals.ShowTutorialPopup(null, King.Surprised, LangKeys.TutorialHeroUpgrade);
		}
		if (isCardUpgrade)
		{
			LocalSaveData.TutorialData.CanShowTutorialCardUpgrade = false;
			// Started from a collect in the Blacksmith, whose forges read the model while a
			// tutorial runs.
			var smith = FindObjectOfType<BlacksmithManager>();
			smith.model.ForgeList = LocalGameData.BlacksmithData.ForgeList;
			Modals.ShowTutorialPopup(null, King.Happy, LangKeys.TutorialCardUpgrade);
			Point(smith.controller.ForgeObjList[smith.controller.CurForge].transform.position);
		}
	}

	/// <summary>
	/// The next part of the first play. The arena's building leads to the battle of part 4;
	/// the nickname's part ends with the name alone.
	/// </summary>
	public void ChangeTutorialPart()
	{
		if (CurrentTutorialPart == 5)
			return;
		LocalSaveData.TutorialData.TutorialPart = CurrentTutorialPart + 1;
		_step = 0;
		HandPanel.SetActive(false);
		if (CurrentTutorialPart == 4)
			SceneLoader.Load(SceneLoader.sceneGameplay);
	}

	public void Step()
	{
		if (!Modals.Instance.HasInitTutorial)
			return;

		_step++;
		if (_isCardUpgrade)
		{
			// The card upgrade tutorial's only step is the upgrade itself.
			End();
		}
		else if (_isHeroUpgrade)
		{
			HeroUpgradeStep();
		}
		else if (CurrentTutorialPart == 0 && _step == 2)
		{
			// In the Tavern: its handler steps again when two heroes swap.
			Modals.ShowTutorialPopup(() => Point(FindObjectOfType<TutorialTavernHandler>().SurfacePos(0)), King.Happy, LangKeys.TutorialSwap);
		}
		else if ((CurrentTutorialPart == 0 && _step == 3) || (CurrentTutorialPart == 1 && _step == 2))
		{
			// The heroes swapped, or the hired hero is back in the caravan's grid.
			LeaveBuilding();
		}
		else
		{
			TownStep(FindObjectOfType<TutorialMainScreenHandler>());
		}
	}

	/// <summary>
	/// On MainScreen: each part shows its building (the arena's after scrolling to it), and the
	/// last one the login panel for the nickname.
	/// </summary>
	private void TownStep(TutorialMainScreenHandler town)
	{
		int part = CurrentTutorialPart;
		if (town == null || part == 4)
			return;

		if (part == 3 && _step == 2)
		{
			Point(town.ShowBuilding(partBuildings[part]));
			return;
		}
		// Part 0 comes from FirstAccessAnim, which has already set the town up.
		if (part > 0)
			town.Init();

		Modals.ShowTutorialPopup(() => {
			if (part == 5)
			{
				town.OpenLogin();
				StartCoroutine(WaitNickname());
			}
			else if (part == 3)
			{
				town.PrePositionForArena();
			}
			else
			{
				Point(town.ShowBuilding(partBuildings[part]));
			}
		}, part == 1 ? King.Surprised : King.Happy, partTexts[part]);
	}

	/// <summary>
	/// The nickname sent from the login panel ends the first play on the server; the player's
	/// data is read again to know it.
	/// </summary>
	private IEnumerator WaitNickname()
	{
		while (string.IsNullOrEmpty(LocalGameData.PersonalData.PlayerName))
			yield return null;

		LocalSaveData.TutorialData.TutorialPart = 6;
		LocalSaveData.TutorialData.IsTestTutorialActive = false;
		LocalGameData.GeneralData.Refresh();
		End();
	}

	/// <summary>
	/// Hero upgrade, from the quests: the Tavern's building, its first hero's info button, and the
	/// upgrade, paid with the gold the Tavern's handler grants.
	/// </summary>
	private void HeroUpgradeStep()
	{
		var town = FindObjectOfType<TutorialMainScreenHandler>();
		var tavern = FindObjectOfType<TutorialTavernHandler>();
		if (town != null)
		{
			town.Init();
			Point(town.ShowBuilding(3));
		}
		else if (_step == 2)
		{
			tavern.InitHeroUpgradeTutorial();
			Modals.ShowTutorialPopup(() => Point(tavern.InfoButtonPos(0)), King.Happy, LangKeys.TutorialHeroInfo);
		}
		else if (_step == 3)
		{
			StartCoroutine(WaitHeroDescription(tavern));
		}
		else
		{
			End();
			// The Tavern as it is outside the tutorial: its description's upgrade and close its own.
			SceneManager.LoadScene(SceneLoader.sceneTavern);
		}
	}

	/// <summary>
	/// The description panel wires its own upgrade button when it first starts, after the info
	/// tap: the tutorial's is wired again once it has.
	/// </summary>
	private IEnumerator WaitHeroDescription(TutorialTavernHandler tavern)
	{
		yield return null;
		tavern.InitHeroUpgradeTutorial();
		Point(tavern.UpgradeButtonPos());
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// The card upgrade tutorial ends when the Blacksmith is left.
		if (_isCardUpgrade)
			End();
		if (!Modals.Instance.HasInitTutorial || !LocalGameData.GeneralData.FirstPlay)
			return;

		if (scene.name == SceneLoader.sceneMainScreen && CurrentTutorialPart == 0)
		{
			var town = FindObjectOfType<TutorialMainScreenHandler>();
			town.StartCoroutine(town.FirstAccessAnim());
		}
		else if (scene.name == SceneLoader.sceneCaravan)
		{
			HireTutorial(FindObjectOfType<CaravanManager>());
		}
		else if (scene.name == SceneLoader.sceneBlacksmith)
		{
			FindObjectOfType<BlacksmithManager>().StartCoroutine(ForgeTutorial(FindObjectOfType<BlacksmithManager>()));
		}
		else if (scene.name == SceneLoader.sceneGameplay)
		{
			StartCoroutine(TutorialBattle());
		}
	}

	/// <summary>
	/// The arena's battle of part 4, in the tutorial room against the tutorial's AI, with the
	/// tutorial's cards. Closing its result ends the part; the arena it reloads leads to the town.
	/// </summary>
	private IEnumerator TutorialBattle()
	{
		if (CurrentTutorialPart != 4)
		{
			SceneLoader.Load(SceneLoader.sceneMainScreen);
			yield break;
		}
		// The matchmaker and the table start first.
		yield return null;
		FindObjectOfType<VictoryShowdown>().onGameClosed += ChangeTutorialPart;
		FindObjectOfType<SimpleMatchMaker>().StartTutorialIA();
	}

	/// <summary>
	/// The caravan of the first play stays local: its first two heroes and a chest, free to hire
	/// and open. Its hire panel can only be left by hiring.
	/// </summary>
	private void HireTutorial(CaravanManager caravan)
	{
		var slots = LocalGameData.CaravanData.caravanSlots;
		caravan.model.LocalHeroesStats = new[] { slots[0].HeroStats, slots[1].HeroStats, CachedResources.GetCachedHeroes()[caravan.controller.ChestID] };
		caravan.model.IsSlotsActive = new[] { true, true, true };
		caravan.view.CreateHeroesCard();
		caravan.view.CheckHiredHeroes();
		caravan.view.BtnClose.isEnabled = false;
		EventDelegate.Add(caravan.view.HeroesSlot[0].onClick, () => Point(caravan.view.BtnHire.transform.position));
		Modals.ShowTutorialPopup(() => Point(caravan.view.HeroesSlot[0].transform.position), King.Happy, LangKeys.TutorialHire);
	}

	/// <summary>
	/// The free booster of the first play is forged in the model, finished at once and collected
	/// with the tutorial's cards; closing the collect ends the part.
	/// </summary>
	private IEnumerator ForgeTutorial(BlacksmithManager smith)
	{
		smith.model.ForgeList = new BlacksmithData.ForgeData[5];
		smith.model.cardsList = boosterCards;
		// The forges are made, and the collect's close button wired, on the first frame.
		yield return null;
		EventDelegate.Add(smith.cardCollectVC.CloseCollectButton.onClick, () => {
			if (CurrentTutorialPart == 2)
				LeaveBuilding();
		});
		var forge = smith.controller.ForgeObjList[0].transform.position;
		Modals.ShowTutorialPopup(() => Point(forge), King.Happy, LangKeys.TutorialForge);

		while (smith.model.ForgeList[0] == null)
			yield return null;
		smith.model.ForgeList[0] = new BlacksmithData.ForgeData(true, 0, DateTime.UtcNow, true);
		smith.controller.UpdateForgeInfos();
		Modals.ShowTutorialPopup(() => Point(forge), King.Surprised, LangKeys.TutorialCollect);
	}

	/// <summary>
	/// A building's part is done: the heading's back button leads to the town.
	/// </summary>
	private void LeaveBuilding()
	{
		ChangeTutorialPart();
		FindObjectOfType<HeadingUI>().ActivateButtons();
		Modals.ShowTutorialPopup(null, King.Happy, LangKeys.TutorialBack);
	}

	/// <summary>
	/// The heading that the tutorial turned off works again (the loading scene has none).
	/// </summary>
	private void End()
	{
		Modals.Instance.HasInitTutorial = false;
		HandPanel.SetActive(false);
		var heading = FindObjectOfType<HeadingUI>();
		if (heading != null)
			heading.ActivateButtons();
		_isHeroUpgrade = _isCardUpgrade = false;
	}

	private void Point(Vector3 position)
	{
		HandPanel.transform.position = position;
		HandPanel.SetActive(true);
	}
}
