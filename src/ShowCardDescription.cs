/*
 * A popup describing one action card. It offers an upgrade when opened with just a card, or a
 * purchase when opened with a callback and price. SetVisuals fills in the name, description, card
 * art, up to four level-scaled effects and the six target slots. An upgrade runs through a payment
 * confirmation, a loading popup and DeckData.ImproveCardRequest. OnRefreshed then updates matching
 * deck cards, shows player-exp feedback and calls ShowDescription again so the new level, price
 * and effect values appear.
 */
using System;
using System.Linq;
using com.zaltelio.standards;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShowCardDescription : MonoBehaviour, IClosable
{
    public Action onClickPurchase;

    [SerializeField] private ActionCard actionCard;
    [SerializeField] private UILabel cardName;
    [SerializeField] private UILabel cardDescription;
    [SerializeField] private CardEffectDescription[] cardEffectDescriptions;
    [SerializeField] private UISprite[] targetSlots;

    [SerializeField] private UIButton upgradeButton;
    [SerializeField] private UILabel upgradeCostLabel;
    [SerializeField] private GameObject[] upgradeCurrencyIcons;
    [SerializeField] private UIButton buyButton;
    [SerializeField] private UILabel buyCostLabel;
    [SerializeField] private GameObject[] buyCurrencyIcons;
    [SerializeField] private String[] cardEffectKeyNames;
    [SerializeField] private String[] cardEffectSpriteNames;
    [SerializeField] private String[] cardAttackTypeSpriteNames;
    [SerializeField] private Color[] currencyColors;

    private Currency _currentCurrency;

    private CardModel _cardModel;
    private Int32 _cardID, _cardLevel, _upgradePrice;
    DeckScreenModel deckScreenModel;

    /// <summary>
    /// deckScreenModel may be null when the popup is opened outside the deck screen; OnRefreshed
    /// checks for that.
    /// </summary>
    void Start()
    {
        deckScreenModel = FindObjectOfType<DeckScreenModel>();

        EventDelegate.Set(upgradeButton.onClick, OnClickedUpgradeButton);
        EventDelegate.Set(buyButton.onClick, OnClickedBuyButton);
    }

    private void Update()
    {
        // Escape closes the popup except while the tutorial has started.
        if (Input.GetKeyDown(KeyCode.Escape) && !Modals.Instance.HasInitTutorial)
        {
            ClosePopup();
        }
    }

    public void ClosePopup()
    {
        Modals.ClosePopup(gameObject);
    }

    public void ShowDescription(CardModel cardModel)
    {
        _cardModel = cardModel;
        SetVisuals();
        ShowUpgrade();
    }

    public void ShowDescription(CardModel cardModel, Action callback, Boolean isGoldCost, Int32 purchaseCost)
    {
        _cardModel = cardModel;
        SetVisuals();
        ShowPurchase(callback, isGoldCost, purchaseCost);
    }

    /// <summary>
    /// The level comes from DeckData rather than the card model, so redrawing after an upgrade
    /// picks up the new level.
    /// </summary>
    private void SetVisuals()
    {
        _cardID = _cardModel.CardID;
        _cardLevel = LocalGameData.DeckData.GetCardLevelById(_cardID);

        cardName.text = _cardModel.cardName;
        cardDescription.text = _cardModel.cardDescription;

        actionCard.SetVisuals(_cardModel);
        actionCard.CardVisual.ChangeParticlesSortingOrder(11);
        ShowEffects(_cardModel);
        ShowTargets(_cardModel);
    }

    /// <summary>
    /// Always walks four effect slots, so cardEffectDescriptions needs at least four entries. Slots
    /// past the effect array, or holding CardEffects.None, are hidden.
    /// </summary>
    private void ShowEffects(CardModel cardModel)
    {
        for (Int32 i = 0; i < 4; i++)
        {
            var willShow = cardModel.cardEffectDatas != null &&
                           i < cardModel.cardEffectDatas.Length &&
                           cardModel.cardEffectDatas[i].CardEffect != CardEffects.None;

            cardEffectDescriptions[i].gameObject.SetActive(willShow);

            if (!willShow)
                continue;

            var effectType = cardModel.cardEffectDatas[i].CardEffect;
            var initialamount = cardModel.cardEffectDatas[i].EffectValue;
            var additionByLevel = cardModel.cardEffectDatas[i].LevelAddition;
            var additionMultiplierByLevel = cardModel.cardEffectDatas[i].LevelMultiplier;
            var conditionDescription = cardModel.cardEffectDatas[i].ConditionText;
            // The level multiplier scales the base value, the result is floored, and the flat
            // addition is added after the floor. For example, base 10, multiplier 0.1, addition 2
            // at level 3 gives floor(10 × 1.3) + 6 = 19.
            var effectLevelValue =
                Mathf.Floor(initialamount * (1 + additionMultiplierByLevel * _cardLevel)) +
                additionByLevel * _cardLevel;

            // The effect enum's int value indexes both the sprite-name and key-name arrays, so
            // their order must follow the enum.
            cardEffectDescriptions[i].SetEffectDescription(cardEffectSpriteNames[(Int32) effectType],
                cardEffectKeyNames[(Int32) effectType],
                effectLevelValue, conditionDescription);
        }
    }

    /// <summary>
    /// Slots 0 to 2 form the front row and 3 to 5 the back row, with 1 and 4 in the middle. None
    /// hides all six. A target not listed here leaves the slots as they were.
    /// </summary>
    private void ShowTargets(CardModel cardModel)
    {
        switch (cardModel.cardTarget)
        {
            case CardTargets.All:
                SetTargets(new[] {true, true, true, true, true, true}, cardModel);
                break;

            case CardTargets.FrontRow:
                SetTargets(new[] {true, true, true, false, false, false}, cardModel);
                break;

            case CardTargets.FrontSingle:
                SetTargets(new[] {false, true, false, false, false, false}, cardModel);
                break;

            case CardTargets.BackRow:
                SetTargets(new[] {false, false, false, true, true, true}, cardModel);
                break;

            case CardTargets.BackSingle:
                SetTargets(new[] {false, false, false, false, true, false}, cardModel);
                break;

            case CardTargets.None:
                SetTargets(new Boolean[6], cardModel);
                break;

            case CardTargets.MiddleLine:
                SetTargets(new[] {false, true, false, false, true, false}, cardModel);
                break;

            case CardTargets.RightLine:
                SetTargets(new[] {false, false, true, false, false, true}, cardModel);
                break;

            case CardTargets.LeftLine:
                SetTargets(new[] {true, false, false, true, false, false}, cardModel);
                break;
        }
    }

    /// <summary>
    /// Both the sprite and the tooltip key depend only on whether the attack type is HEAL. They are
    /// set on hidden slots too.
    /// </summary>
    private void SetTargets(Boolean[] activeSlots, CardModel cardModel)
    {
        for (int i = 0; i < 6; i++)
        {
            targetSlots[i].gameObject.SetActive(activeSlots[i]);
            targetSlots[i].spriteName = cardModel.targetAttackType == AttackType.HEAL
                ? cardAttackTypeSpriteNames[0]
                : cardAttackTypeSpriteNames[1];
            targetSlots[i].GetComponent<ButtonShowTooltip>().tagText = cardModel.targetAttackType == AttackType.HEAL ? "TooltipCardMagic" : "TooltipCardAttack";

        }
    }

    private void ShowUpgrade()
    {
        // At level 29 or above, or inside the blacksmith scene, the upgrade button is hidden and
        // the buy button is left as it was.
        if (_cardLevel >= 29 ||
            SceneManager.GetActiveScene().name.Equals(SceneLoader.sceneBlacksmith))
        {
            upgradeButton.gameObject.SetActive(false);
            return;
        }

        upgradeButton.gameObject.SetActive(true);
        buyButton.gameObject.SetActive(false);

        // Levels 8, 18 and 28 cost diamonds and every other level costs gold. The price is read
        // from CardUpgrades at the current level; for example, level 5 uses CardUpgrades[5].Gold.
        var useDiamond = _cardLevel == 8 || _cardLevel == 18 || _cardLevel == 28;
        _currentCurrency = useDiamond ? Currency.Diamond : Currency.Gold;
        _upgradePrice = useDiamond
            ? LocalGameData.MetaData.CardUpgrades[_cardLevel].Diamond
            : LocalGameData.MetaData.CardUpgrades[_cardLevel].Gold;
        upgradeCostLabel.text = _upgradePrice.ToString();
        // currencyColors[0] is the diamond color and [1] the gold color, the same mapping
        // ShowPurchase uses.
        upgradeCostLabel.color = useDiamond ? currencyColors[0] : currencyColors[1];
        upgradeCurrencyIcons[0].SetActive(useDiamond);
        upgradeCurrencyIcons[1].SetActive(!useDiamond);

        // The button's children states follow actionCard.CanUpgrade.
        UIUtils.SetButtonChildrenStates(upgradeButton, actionCard.CanUpgrade, false);
    }

    private void ShowPurchase(Action callback, Boolean isGoldCost, Int32 purchaseCost)
    {
        upgradeButton.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(true);
        // The callback is stored so the buy button can call it later.
        onClickPurchase = callback;
        buyCostLabel.text = purchaseCost.ToString();
        buyCostLabel.color = isGoldCost ? currencyColors[1] : currencyColors[0];
        buyCurrencyIcons[0].SetActive(isGoldCost);
        buyCurrencyIcons[1].SetActive(!isGoldCost);
    }

    private void OnClickedUpgradeButton()
    {
        Modals.ShowPaymentConfirmation(_upgradePrice, _currentCurrency, UpgradeConfirm,
            LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
    }

    private void OnClickedBuyButton()
    {
        // Without a stored callback the click does nothing; with one, it runs the callback and
        // then closes the popup.
        if (onClickPurchase != null)
        {
            onClickPurchase();
            ClosePopup();
        }
    }

    /// <summary>
    /// Runs only after the payment confirmation is accepted, and keeps a loading popup open until
    /// OnRefreshed.
    /// </summary>
    private void UpgradeConfirm()
    {
        Modals.ShowLoadingPopup();
        LocalGameData.DeckData.ImproveCardRequest(_cardID, OnRefreshed);
    }

    private void OnRefreshed()
    {
        Modals.CloseLoading();

        if (deckScreenModel != null)
        {
            // Every deck card sharing this card ID redraws itself so it shows the upgraded level.
            foreach (DeckCard deckCard in deckScreenModel.AllDeckCards.Where(c => c.CurrentActionCard.CurrentCardModel.CardID == _cardID))
            {
                deckCard.CurrentActionCard.UpdateVisuals(true);
            }
        }

        Modals.ShowCurrenciesFeedback(1, Vector3.zero, Currency.PlayerExp);
        // Calling ShowDescription again rereads the level, so the effects, price and currency
        // reflect the upgrade.
        ShowDescription(_cardModel);
    }
}
