/*
 * Lists the cards that have more copies than a deck holds and runs their paid upgrade. Start
 * creates one hidden UpgradeCard per cached card. UpdateCardInfos runs when the panel opens and
 * after each upgrade; it sizes those entries, shows or hides them, and moves the ones whose
 * upgrade button is active to the front. A click prices the upgrade from the card level and
 * currency and asks for payment confirmation. On confirm, the improve request is sent, and its
 * response refreshes the list and can advance the tutorial. The clicked card id is kept in
 * _currentCardID between the click and the confirmation.
 */
using System.Collections;
using System.Collections.Generic;
using Engine.Lib;
using Game.Managers;
using Game.Utils;
using UnityEngine;

public class CardSellViewController : BlacksmithElement {

    [SerializeField] GameObject panelUpgrade;
    [SerializeField] GameObject upgradePrefab;

    [SerializeField] UIScrollView scrollView;
    [SerializeField] UIGrid upgradeGrid;
    [SerializeField] UIButton closeButton;
    [SerializeField] GameObject noCards;

    [SerializeField] Transform[] coins;
    [SerializeField] Transform coinIcon;

    /// <summary>
    /// UpdateCardInfos reads entry CardID - 1, so the card with id 1 uses the first entry created
    /// in Start. The cached card order must match the ids.
    /// </summary>
    readonly List<UpgradeCard> upgradeCardsList = new List<UpgradeCard>();
    public List<UpgradeCard> UpgradeCardsList {
        get { return upgradeCardsList; }
    }

    /// <summary>
    /// Set only by OpenSell and CloseSell.
    /// </summary>
    public bool IsSellOpen { get; private set; }

    /// <summary>
    /// Carries the card chosen in OnClickedSell over to UpgradeConfirm, which runs later from the
    /// payment modal.
    /// </summary>
    int _currentCardID;

    void Start() {
        EventDelegate.Set(closeButton.onClick, () => CloseSell());

        foreach (var cachedCard in CachedResources.GetCachedCards()) {
            var upgradeCard = NGUITools.AddChild(upgradeGrid.gameObject, upgradePrefab).GetComponent<UpgradeCard>();

            upgradeCard.onClickedCard = OnClickedSell;

            upgradeCard.gameObject.SetActive(false);
            upgradeCardsList.Add(upgradeCard);
        }
    }

    IEnumerator UpdateCardInfos() {
        // Waits for the end of the frame before measuring, so the size is read after the frame in
        // which OpenSell activated the panel.
        yield return new WaitForEndOfFrame();
        var canShowNoCardsText = true;
        // Row height follows the width: a 706-wide panel gives items 686 wide, and 686 / 3.43 =
        // 200 plus 30 gives a cell height of 230.
        var itemsWidth = (int) scrollView.GetComponent<UIPanel>().width - 20;
        upgradeGrid.cellHeight = Mathf.FloorToInt(itemsWidth / 3.43f) + 30;

        for (var i = 0; i < LocalGameData.DeckData.TotalCardsList.Length; i++) {
            var cardData = LocalGameData.DeckData.TotalCardsList[i];
            var slotIndex = cardData.CardID - 1;
            var upgradeCard = upgradeCardsList[slotIndex];
            // An entry shows only when the player owns more copies than CardData.DeckCopies,
            // meaning it has spare copies to upgrade with.
            upgradeCard.gameObject.SetActive(cardData.CardAmount > CardData.DeckCopies);

            if (upgradeCard.gameObject.activeSelf) {
                upgradeCard.SetInfos(cardData.Model);
                upgradeCard.GetComponent<UIWidget>().width = itemsWidth;
                foreach (var widgetChild in upgradeCard.GetComponentsInChildren<UIWidget>())
                    widgetChild.UpdateAnchors();
                // Entries that are ready to upgrade become the first child of the grid, ahead of
                // the other entries.
                if (upgradeCard.UpgradeTagButton.gameObject.activeSelf) {
                    upgradeCard.transform.SetAsFirstSibling();
                }
            }

            if (cardData.CardAmount > CardData.DeckCopies) {
                canShowNoCardsText = false;
            }
        }

        // The "no cards" notice shows when no card has spare copies, including when the total card
        // list is empty.
        noCards.SetActive(canShowNoCardsText);
        // The scroll is reset and the grid repositioned after the sibling moves, so the new order
        // and cell height take effect.
        scrollView.ResetPosition();
        upgradeGrid.Reposition();
    }

    public void OpenSell() {
        IsSellOpen = true;
        panelUpgrade.SetActive(true);
        StartCoroutine(UpdateCardInfos());
        manager.view.ShowHideHeading(true);
    }

    public void CloseSell() {
        IsSellOpen = false;
        panelUpgrade.SetActive(false);
        manager.view.ShowHideHeading(false);
    }

    /// <summary>
    /// curLevel indexes MetaData.CardUpgrades, and UpgradeCard has already decided whether the
    /// price is in diamonds or gold.
    /// </summary>
    private void OnClickedSell(int cardId, int curLevel, bool isDiamondCost) {
        _currentCardID = cardId;
        var upgradeValue = isDiamondCost
            ? LocalGameData.MetaData.CardUpgrades[curLevel].Diamond
            : LocalGameData.MetaData.CardUpgrades[curLevel].Gold;

        Modals.ShowPaymentConfirmation(upgradeValue, isDiamondCost ? Currency.Diamond : Currency.Gold,
            UpgradeConfirm, LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
    }

    private void UpgradeConfirm() {
        ImproveCardRequest(_currentCardID);
    }

    /// <summary>
    /// Keeps the loading popup up until the deck data calls OnRefreshed.
    /// </summary>
    public void ImproveCardRequest(int cardId) {
        Modals.ShowLoadingPopup();
        LocalGameData.DeckData.ImproveCardRequest(cardId, OnRefreshed);
    }

    /// <summary>
    /// After a successful upgrade, closes the loading popup, shows a gain of 1 player experience
    /// and rebuilds the list with the new counts. When the tutorial is running, it also moves the
    /// tutorial to its next step.
    /// </summary>
    private void OnRefreshed() {
        Modals.CloseLoading();
        Modals.ShowCurrenciesFeedback(1, Vector3.zero, Currency.PlayerExp);
        StartCoroutine(UpdateCardInfos());

        if (Modals.Instance.HasInitTutorial) {
            TutorialManager.Instance.controller.Step();
        }
    }
}
