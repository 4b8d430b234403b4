/*
 * Shows one collectible card in a list: it stores the card's model, lazily creates a visual child
 * under the card container, and styles the amount icon, border and level from the player's deck
 * data. SetVisuals must run before UpdateVisuals, because UpdateVisuals reads CurrentCardModel.
 * SetVisuals does a full visual setup; later calls with the default argument update only the
 * level.
 */
using System.Linq;
using UnityEngine;

public class ActionCard : Card
{
    [SerializeField]
    private ActionCardVisual cardVisual;

    public CardModel CurrentCardModel { get; private set; }

    /// <summary>
    /// The serialized cardVisual is the prefab. The first read instantiates it under cardContainer
    /// and caches the instance in _cardVisual, so later reads reuse that one child.
    /// </summary>
    public ActionCardVisual CardVisual
    {
        get
        {
            if (_cardVisual == null)
            {
                _cardVisual = NGUITools.AddChild(cardContainer, cardVisual.gameObject).GetComponent<ActionCardVisual>();
            }
            return _cardVisual;
        }
    }

    [SerializeField]
    private UISprite cardAmountIcon;
    [SerializeField]
    private UISprite borderSprite;
    
    private ActionCardVisual _cardVisual;
    private BoxCollider _boxCollider;

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider>();
    }

    public void SetVisuals(CardModel cardModel)
    {
        CurrentCardModel = cardModel;
        UpdateVisuals(false);
    }

    public void UpdateVisuals(bool isLevelUpdate = true)
    {
        // A card with no matching entry in the deck list counts as zero copies below.
        CardData matchingCardData = LocalGameData.DeckData.TotalCardsList.FirstOrDefault(x => x.CardID == CurrentCardModel.CardID);
        int cardLevel = LocalGameData.DeckData.GetCardLevelById(CurrentCardModel.CardID);
        int playerCardAmount = matchingCardData != null ? matchingCardData.CardAmount : 0;

        // Only copies above CardData.DeckCopies feed the upgrade progress. At or below that count,
        // the progress values are passed as zero, the amount icon is hidden and the border is
        // greyed.
        if (playerCardAmount > CardData.DeckCopies)
        {
            BaseVisuals(CurrentCardModel.rarity, matchingCardData.GetUpgradableCardAmount(), matchingCardData.RequiredAmount, cardLevel, true);
        }
        else
        {
            BaseVisuals(CurrentCardModel.rarity, 0, 0, cardLevel, true);
        }
        
        cardAmountIcon.gameObject.SetActive(playerCardAmount > CardData.DeckCopies);
        borderSprite.color = playerCardAmount > CardData.DeckCopies ? Color.white : Color.grey;

        if (isLevelUpdate)
        {
            CardVisual.UpdateLevel(cardLevel);
        }
        else
        {
            CardVisual.SetVisuals(CurrentCardModel, false, cardLevel);
        }
        
    }

    public void ToggleCardInteraction(bool colliderActive, bool iconActive)
    {
        _boxCollider.enabled = colliderActive;
        CardVisual.InfoIcon.SetActive(iconActive);
    }

    private void OnClick()
    {
        CardVisual.ShowInfoButton();
    }
}
