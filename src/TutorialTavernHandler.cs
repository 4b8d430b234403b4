/*
 * Runs the tavern part of the tutorial: it advances the controller on start and locks the surfaces
 * to walk the player through opening a hero's info and upgrading. It also returns the positions of
 * surfaces and buttons. The upgrade click adds gold equal to the upgrade price and then calls
 * UpgradeConfirm once the money change arrives, skipping the payment dialog.
 */
using UnityEngine;


public class TutorialTavernHandler : TavernElement
{
    [SerializeField] private UIButton btnBack = null;
    [SerializeField] private UIButton heroDescCloseButton = null;
    [SerializeField] private UIButton heroDescOverlayButton = null;
    [SerializeField] private UIButton heroDescUpgradeButton = null;
    [SerializeField] private Transform[] surfaceInfoButtons = null;
    [SerializeField] private GameObject blockHelper = null;

    private void Start()
    {
        if (Modals.Instance.HasInitTutorial)
        {
            TutorialManager.Instance.controller.Step();

            // On a first play, the next hero swap advances the tutorial once through
            // DeactivateHand.
            if (LocalGameData.GeneralData.FirstPlay)
                manager.controller.onHeroesSwap += DeactivateHand;
        }
        
    }

    public void InitHeroUpgradeTutorial()
    {
        // All surface colliders are turned off, so the surfaces stop receiving touches while the
        // first surface's info button is shown.
        for (int i = 0; i < manager.controller.Surfaces.Length; i++)
            manager.controller.Surfaces[i].GetComponent<BoxCollider>().enabled = false;

        manager.controller.Surfaces[0].ButtonInfo.gameObject.SetActive(true);
        // Called again once the description is open: the info button has had its step by then.
        if (!manager.view.PanelInfo.activeSelf)
            EventDelegate.Add(manager.controller.Surfaces[0].ButtonInfo.onClick,
                              new EventDelegate.Callback(OnClickInfo));
        // Set replaces the upgrade button's normal handler with the tutorial one.
        EventDelegate.Set(heroDescUpgradeButton.onClick,
                          new EventDelegate.Callback(() => OnClickUpgrade()));

        // The overlay and close buttons are turned off, so the description cannot be dismissed
        // during this step.
        heroDescOverlayButton.enabled = false;
        UIUtils.SetButtonChildrenStates(heroDescCloseButton, false, false);
        blockHelper.SetActive(true);
    }

    public Vector3 SurfacePos(int i)
    {
        return manager.controller.Surfaces[i].transform.position;
    }

    public Vector3 InfoButtonPos(int i)
    {
        return surfaceInfoButtons[i].transform.position;
    }
    public Vector3 UpgradeButtonPos()
    {
        Vector3 screenPos = heroDescUpgradeButton.transform.position;
        screenPos.x += 100f;
        return heroDescUpgradeButton.transform.TransformPoint(screenPos);
    }

    private void DeactivateHand()
    {
        // Removes itself first, so only the first swap advances the tutorial and re-enables the
        // back button.
        manager.controller.onHeroesSwap -= DeactivateHand;
        TutorialManager.Instance.controller.Step();
        UIUtils.SetButtonChildrenStates(btnBack, true, false);
    }

    private void OnClickInfo()
    {
        // Removes itself on the first click, so the info button advances the tutorial only once.
        EventDelegate.Remove(manager.controller.Surfaces[0].ButtonInfo.onClick,
                             new EventDelegate.Callback(OnClickInfo));
        TutorialManager.Instance.controller.Step();
    }

    private void OnClickUpgrade()
    {
        // Dummy add gold for the tutorial
        LocalGameData.CurrencyData.OnChangeMoney += OnMoneyChanged;
        // The handler is attached before AddGold so that a money change raised during that call is
        // not missed.
        LocalGameData.CurrencyData.AddGold(manager.model.HeroDescription.UpgradePrice);
    }

    private void OnMoneyChanged(int gold, int diamond, int heroExp = 0, int playerLevel = 0, int playerExp = 0)
    {
        // Unsubscribes before upgrading, so later money changes, including the balance reload
        // inside the upgrade, do not start another upgrade.
        LocalGameData.CurrencyData.OnChangeMoney -= OnMoneyChanged;
        manager.model.HeroDescription.UpgradeConfirm();
    }
}
