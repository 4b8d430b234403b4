// The store popup that Modals loads from Resources/PopupModals/ShowStorePopup (gold, diamond and promo packs, the card
// shop and the daily or video reward), and the card description popup the card shop opens to buy a card.
using System;
using UnityEngine;

public static partial class Scenes
{
	static partial void Store ()
	{
		Resources.Register ("PopupModals/ShowStorePopup", StorePopup);
		Resources.Register ("PopupModals/ShowCardDescription", CardDescriptionPopup);
	}

	static GameObject StorePopup ()
	{
		var popup = new GameObject ("ShowStorePopup", typeof (StoreModal));
		var store = popup.GetComponent<StoreModal> ();
		PopupButton (popup, "btnCloseStore", store, "ClosePopup");
		var table = Child (Child (popup, "ScrollView", typeof (UIPanel), typeof (UIScrollView)), "Table", typeof (UITable));

		var promo = Child (table, "sectionPromo");
		Set (store, "sectionPromo", promo);
		Set (store, "promoPack", Set (Pack (promo, "PromoPack"), "isPromoPack", true));

		var rewards = Child (table, "Rewards", typeof (StoreRewards)).GetComponent<StoreRewards> ();
		Set (rewards, "rewardButton", PopupButton (rewards.gameObject, "RewardButton", rewards, "OnClickRewards").GetComponent<UIButton> ());

		StoreCardsSection (table);

		var goldPacks = new StorePack[3];
		for (int i = 0; i < goldPacks.Length; i++) {
			goldPacks [i] = Pack (table, "GoldPack" + i);
		}
		Set (store, "goldPacks", goldPacks);
		Set (store, "goldPackCosts", new[] { 20, 100, 200 });
		Set (store, "goldPackRewards", new[] { 200, 1100, 2400 });
		var diamondPacks = new StorePack[6];
		for (int i = 0; i < diamondPacks.Length; i++) {
			diamondPacks [i] = Pack (table, "DiamondPack" + i);
		}
		Set (store, "diamondPacks", diamondPacks);
		return popup;
	}

	/// <summary>
	/// A pack button; its labels are named after the pack so that the screen tells them apart.
	/// </summary>
	static StorePack Pack (GameObject parent, string name)
	{
		var pack = Child (parent, name, typeof (UIWidget), typeof (UIButton), typeof (StorePack));
		Set (pack.GetComponent<StorePack> (), "goldRewardLabel", Label (pack, name + "Gold"));
		Set (pack.GetComponent<StorePack> (), "diamondRewardLabel", Label (pack, name + "Diamond"));
		return Set (pack.GetComponent<StorePack> (), "costLabel", Label (pack, name + "Cost"));
	}

	static void StoreCardsSection (GameObject table)
	{
		var cards = Child (table, "Cards", typeof (StoreCards)).GetComponent<StoreCards> ();
		var visual = CardVisual (new GameObject ("ActionCardVisual"));
		var buttons = new UIButton[3];
		var actionCards = new ActionCard[3];
		var goldCosts = new UILabel[3];
		var goldIcons = new GameObject[3];
		var diamondCosts = new UILabel[3];
		var diamondIcons = new GameObject[3];
		var quantities = new UILabel[3];
		for (int i = 0; i < 3; i++) {
			var product = Child (cards.gameObject, "Product" + i, typeof (UIWidget), typeof (UIButton));
			buttons [i] = product.GetComponent<UIButton> ();
			actionCards [i] = NewActionCard (product, visual);
			goldIcons [i] = Child (product, "goldIcon");
			goldCosts [i] = Label (product, "Product" + i + "GoldCost");
			diamondIcons [i] = Child (product, "diamondIcon");
			diamondCosts [i] = Label (product, "Product" + i + "DiamondCost");
			quantities [i] = Label (product, "Product" + i + "Quantity");
		}
		Set (cards, "productButtons", buttons);
		Set (cards, "actionCards", actionCards);
		Set (cards, "goldCostLabels", goldCosts);
		Set (cards, "goldIcons", goldIcons);
		Set (cards, "diamondCostLabels", diamondCosts);
		Set (cards, "diamondIcons", diamondIcons);
		Set (cards, "quantityLabels", quantities);
		Set (cards, "subtitleLabel", Label (cards.gameObject, "cardsSubtitle"));
		// One particle prefab per rarity, outside the popup.
		var particles = new GameObject[4];
		for (int i = 0; i < particles.Length; i++) {
			particles [i] = new GameObject ("PurchaseParticle" + i);
		}
		Set (cards, "purchaseParticles", particles);
	}

	static GameObject CardDescriptionPopup ()
	{
		var popup = new GameObject ("ShowCardDescription", typeof (ShowCardDescription));
		var description = popup.GetComponent<ShowCardDescription> ();
		PopupButton (popup, "btnCloseCard", description, "ClosePopup");
		Set (description, "actionCard", NewActionCard (popup, CardVisual (new GameObject ("ActionCardVisual"))));

		var effects = new CardEffectDescription[4];
		for (int i = 0; i < effects.Length; i++) {
			effects [i] = Child (popup, "effect" + i, typeof (CardEffectDescription)).GetComponent<CardEffectDescription> ();
			Set (effects [i], "effectTooltip", Child (effects [i].gameObject, "effectTooltip", typeof (BoxCollider), typeof (ButtonShowTooltip)).GetComponent<ButtonShowTooltip> ());
		}
		Set (description, "cardEffectDescriptions", effects);
		var targets = new UISprite[6];
		for (int i = 0; i < targets.Length; i++) {
			targets [i] = Child (popup, "target" + i, typeof (UISprite), typeof (BoxCollider), typeof (ButtonShowTooltip)).GetComponent<UISprite> ();
		}
		Set (description, "targetSlots", targets);
		Set (description, "upgradeCurrencyIcons", new[] { Child (popup, "upgradeDiamondIcon"), Child (popup, "upgradeGoldIcon") });
		Set (description, "buyCurrencyIcons", new[] { Child (popup, "buyGoldIcon"), Child (popup, "buyDiamondIcon") });
		// Effect names are the CardEffects names, as localization keys and icon names.
		var effectNames = Enum.GetNames (typeof (CardEffects));
		Set (description, "cardEffectKeyNames", effectNames);
		Set (description, "cardEffectSpriteNames", Array.ConvertAll (effectNames, name => "icon_" + name.ToLowerInvariant ()));
		Set (description, "cardAttackTypeSpriteNames", new[] { "icon_magic", "icon_attack" });
		Set (description, "currencyColors", new[] { Color.cyan, Color.yellow });
		return popup;
	}

	static ActionCard NewActionCard (GameObject parent, ActionCardVisual visual)
	{
		var card = Child (parent, "ActionCard", typeof (UIWidget), typeof (BoxCollider), typeof (ActionCard)).GetComponent<ActionCard> ();
		return Set (card, "cardVisual", visual);
	}

	static UILabel Label (GameObject parent, string name)
	{
		return Child (parent, name, typeof (UILabel)).GetComponent<UILabel> ();
	}
}
