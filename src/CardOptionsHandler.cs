/*
 * Shows the options popup for a card tapped on the deck screen. ShowOptions fills a preview card,
 * the copy count, the upgrade cost and its currency icon, sizes the background, moves the popup
 * onto the card, and opens it with a scale tween at the end of the frame. Tapping the same card
 * while the popup is open closes it instead. The use and details buttons act on the card stored by
 * the last ShowOptions call, and each action finishes by hiding the popup.
 */
using System;
using System.Collections;
using Game.Backend.DataModels;
using UnityEngine;

public class CardOptionsHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned by DeckScreenController.StartController; receives the selected DeckCard when "use"
    /// is clicked.
    /// </summary>
    public Action<DeckCard> OnUseCard;

    [SerializeField] private ActionCard dummyActionCard;
    [SerializeField] private GameObject cardOptions;
    [SerializeField] private GameObject upgradeContainer;
    [SerializeField] private GameObject detailsContainer;
    [SerializeField] private GameObject goldIcon;
    [SerializeField] private GameObject diamondIcon;
    [SerializeField] private UILabel upgradeCostLabel;
    [SerializeField] private GameObject[] useObjs;
    [SerializeField] private GameObject amountObj;
    [SerializeField] private UILabel amountLabel;
    [SerializeField] private UISprite bgSprite;

    private DeckCard selectedDeckCard;
    private ActionCard selectedActionCard;

    private WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();

    #region public functions

    public void ShowOptions(DeckCard deckCard, ActionCard actionCard)
    {
        // Tapping the card whose popup is already open toggles the popup off.
        if (cardOptions.activeSelf && selectedDeckCard == deckCard)
        {
            DeactivateCardOptions();
            return;
        }

        selectedDeckCard = deckCard;
        selectedActionCard = actionCard;

        amountLabel.text = deckCard.AmountText;
        amountObj.SetActive(deckCard.CanShowUse);

        dummyActionCard.SetVisuals(actionCard.CurrentCardModel);
        // Sets the preview card's particle sorting order to 11 while it is shown in the popup.
        dummyActionCard.CardVisual.ChangeParticlesSortingOrder(11);

        int curLevel = LocalGameData.DeckData.GetCardLevelById(actionCard.CurrentCardModel.CardID);
        // The cost table is indexed by the zero-based stored level, so curLevel must lie within
        // the range of CardUpgrades.
        var upgradeCost = LocalGameData.MetaData.CardUpgrades[curLevel];

        // Upgrades from stored levels 8, 18 and 28 reach displayed levels 10, 20 and 30, where a
        // star fills. These upgrades are priced in diamonds; every other level uses gold.
        bool isDiamond = curLevel == 8 || curLevel == 18 || curLevel == 28;

        upgradeCostLabel.text = isDiamond ? upgradeCost.Diamond.ToString() : upgradeCost.Gold.ToString();

        goldIcon.SetActive(!isDiamond);
        diamondIcon.SetActive(isDiamond);

        var canUpgrade = actionCard.CanUpgrade && curLevel < 29;

        upgradeContainer.SetActive(canUpgrade);
        detailsContainer.SetActive(!canUpgrade);

        for (var i = 0; i < useObjs.Length; i++)
        {
            useObjs[i].SetActive(deckCard.CanShowUse);
        }

        // Background height is 650 with the use row and 565 without it, minus 20 when the details
        // row replaces the upgrade row; for example, usable but not upgradable gives 630.
        int offset = canUpgrade ? 0 : -20;

        bgSprite.height = deckCard.CanShowUse ? 650 + offset : 565 + offset;

        cardOptions.transform.position = deckCard.transform.position;

        StartCoroutine(WaitAnimation());
    }

    /// <summary>
    /// The popup is activated only after the end of the frame. It then unfolds horizontally from a
    /// scale of 0.1 to full size over 0.15 s.
    /// </summary>
    IEnumerator WaitAnimation()
    {
        yield return waitEndOfFrame;
        
        cardOptions.SetActive(true);
        cardOptions.transform.localScale = new Vector3(0.1f, 1, 1);

        TweenScale.Begin(cardOptions, 0.15f, Vector3.one);
    }
    /// <summary>
    /// Forwards the stored card to the controller, which places it in a slot or starts slot
    /// picking.
    /// </summary>
    public void OnClickUseCard()
    {
        if (OnUseCard != null)
        {
            OnUseCard.Invoke(selectedDeckCard);
        }

        DeactivateCardOptions();
    }

    public void OnClickShowDescription()
    {
        Modals.ShowCardDescription(selectedActionCard.CurrentCardModel);

        DeactivateCardOptions();
    }

    public void DeactivateCardOptions()
    {
        cardOptions.SetActive(false);
    }

    #endregion public functions
}
