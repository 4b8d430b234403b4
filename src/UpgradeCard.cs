/*
 * Shows one card's upgrade entry: its name, owned copies against the amount required, the price
 * with its currency icon, a progress bar, and a card visual that is created once and reused.
 * SetInfos reads the card's level and copy counts from saved deck data and decides whether the
 * price is in diamonds or gold. The upgrade button appears only when enough copies are owned.
 * Clicking it passes the card id, the level and the currency choice to onClickedCard.
 */
using System.Linq;
using Backend;
using Engine.Lib;
using UnityEngine;

public class UpgradeCard : MonoBehaviour {
    public System.Action<int, int, bool> onClickedCard;

    [SerializeField] ActionCard actionCardPrefab;
    [SerializeField] GameObject cardSlot;

    [SerializeField] GameObject[] currencyIcons;

    [SerializeField] UIButton upgradeTag;

    [SerializeField] UILabel cardNameLabel;

    [SerializeField] UILabel cardsAmountLabel;

    [SerializeField] UILabel costLabel;

    [SerializeField] UIProgressBar barProgress;

    ActionCard _currentActionCard;

    bool _isDiamondCost;
    int _cardID;
    int _cardLevel;
    /// <summary>
    /// CardSellViewController reads this to move ready-to-upgrade entries to the front of its grid.
    /// </summary>
    public UIButton UpgradeTagButton => upgradeTag;

    void Start() {
        EventDelegate.Set(upgradeTag.onClick, () => OnClickedUpgrade());
    }

    void OnClickedUpgrade() {
        onClickedCard(_cardID, _cardLevel, _isDiamondCost);
    }

    public void SetInfos(CardModel cardModel) {
        cardNameLabel.text = cardModel.cardName;
        
        _cardID = cardModel.CardID;
        _cardLevel = LocalGameData.DeckData.GetCardLevelById(_cardID);
        var cardData = LocalGameData.DeckData.TotalCardsList.FirstOrDefault(x => x.CardID == _cardID);
        var cardAmount = cardData.GetUpgradableCardAmount();
        var requiredAmount = cardData.RequiredAmount;
        // Levels 8, 18 and 28 are paid in diamonds; every other level is paid in gold.
        _isDiamondCost = _cardLevel == 8 || _cardLevel == 18 || _cardLevel == 28;

        //Check if is diamond cost
        var upgradeValue = _isDiamondCost
            ? LocalGameData.MetaData.CardUpgrades[_cardLevel].Diamond
            : LocalGameData.MetaData.CardUpgrades[_cardLevel].Gold;

        //Then set the icon on UI
        currencyIcons[0].SetActive(!_isDiamondCost);
        // The first icon stands for gold and the second for diamonds.
        currencyIcons[1].SetActive(_isDiamondCost);

        //Then limit values
        if (_cardLevel >= 29) {
            // At level 29 or above the card is maxed, so the counts and price are zeroed. The
            // labels then show the localized Max text, and the empty bar keeps the upgrade button
            // hidden.
            cardAmount = 0;
            requiredAmount = 0;
            upgradeValue = 0;
        }

        //Then show UI
        cardsAmountLabel.text = _cardLevel >= 29 ? LocalizationManager.GetKeys(LangKeys.Max) : $"{cardAmount}/{requiredAmount}";
        costLabel.text = _cardLevel >= 29 ? LocalizationManager.GetKeys(LangKeys.Max) : $"{upgradeValue}";

        //Progress bar
        var copiesProgress = Mathf.Clamp01((float) cardAmount / Mathf.Max(requiredAmount, 1));
        barProgress.value = copiesProgress;

        upgradeTag.gameObject.SetActive(copiesProgress >= 1);

        // The card visual is created on the first call only; later calls just update it with the
        // new model.
        if (_currentActionCard == null) {
            _currentActionCard = NGUITools.AddChild(cardSlot, actionCardPrefab.gameObject).GetComponent<ActionCard>();
            _currentActionCard.GetComponent<UIWidget>().SetAnchor(cardSlot);
        }

        _currentActionCard.SetVisuals(cardModel);
    }
}
