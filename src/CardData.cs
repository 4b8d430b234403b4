using UnityEngine;

/// <summary>
/// A card the player owns and how many copies. A deck holds up to four copies of a card; the
/// copies beyond those four are the ones spent on upgrades.
/// </summary>
public class CardData
{
	public const int DeckCopies = 4;

	public CardData(int cardID, int amount)
	{
		CardID = cardID;
		CardAmount = amount;
	}

	public int CardID { get; private set; }

	public int CardAmount { get; private set; }

	/// <summary>
	/// Zero-based level from the deck data's levels.
	/// </summary>
	public int Level
	{
		get { return LocalGameData.DeckData.GetCardLevelById(CardID); }
	}

	public CardModel Model
	{
		get { return CachedResources.GetCachedCards()[CardID]; }
	}

	/// <summary>
	/// Copies needed for the next level: the metadata amount for the current level divided by the
	/// divider of the card's rarity, at least one.
	/// </summary>
	public int RequiredAmount
	{
		get
		{
			int divider = LocalGameData.MetaData.CardAmountDivider[(int)Model.rarity];
			return Mathf.Max(1, LocalGameData.MetaData.CardUpgrades[Level].AmountNeeded / divider);
		}
	}

	public int GetUpgradableCardAmount()
	{
		return Mathf.Max(0, CardAmount - DeckCopies);
	}
}
