using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tavern screen view: the grid of hero cards and faction cards, the drag feedback and the hero
/// info panel (the HeroDescriptionHandler's own panel, which its Close hides).
/// </summary>
public class TavernView : TavernElement
{
	[SerializeField] private GameObject heroCardPrefab;
	[SerializeField] private GameObject factionCardPrefab;
	[SerializeField] private UIScrollView sView;
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject panelInfo;
	[SerializeField] private GameObject heroFeedback;
	[SerializeField] private UISprite heroFeedbackSprite;
	[SerializeField] private GameObject surfaceHighlight;
	[SerializeField] private UISprite[] ornaments;
	[SerializeField] private FactionDescriptionHandler factionDescription;

	private List<FactionPlate> factionCards = new List<FactionPlate>();

	public Transform GridTransform
	{
		get { return grid.transform; }
	}

	public GameObject PanelInfo
	{
		get { return panelInfo; }
	}

	public GameObject HeroFeedback
	{
		get { return heroFeedback; }
	}

	public List<FactionPlate> FactionCards
	{
		get { return factionCards; }
	}

	/// <summary>
	/// A bought hero joins the grid at its faction's tab; an upgrade redraws the heroes' levels.
	/// </summary>
	private void Start()
	{
		manager.model.HeroDescription.OnConfirmPurchase = OnHeroPurchased;
		manager.model.HeroDescription.onImprove += OnHeroImproved;
	}

	/// <summary>
	/// One faction card per faction in the grid; the selected tab shows only its own, and a tap on it
	/// shows the faction's description.
	/// </summary>
	public void CreateFactionsCard()
	{
		for (int i = 0; i < 6; i++)
		{
			FactionPlate factionCard = NGUITools.AddChild(grid.gameObject, factionCardPrefab).GetComponent<FactionPlate>();
			factionCard.UpdateView(true, (Faction)i);
			factionCards.Add(factionCard);

			EventDelegate eventDelegate = new EventDelegate(factionDescription, "ShowDescription");
			eventDelegate.parameters[0].value = (Faction)i;
			EventDelegate.Set(factionCard.GetComponent<UIButton>().onClick, eventDelegate);
		}
	}

	/// <summary>
	/// An owned hero is given by its index in HeroData.AllHeroes, a hero not owned by its id.
	/// </summary>
	public void CreateCard(int playerHeroIndex, int heroId, bool isOwned = true)
	{
		GameObject newCard = NGUITools.AddChild(grid.gameObject, heroCardPrefab);
		DragDropHeroCard card = newCard.GetComponent<DragDropHeroCard>();
		card.Init(playerHeroIndex, heroId);
		newCard.name = "Hero" + card.HeroStats.heroID;
		newCard.GetComponentInChildren<HeroCardVisual>().SetVisuals(card.HeroStats, isOwned, LocalGameData.HeroData.GetCurrentLevel(card.HeroStats.heroID));
		manager.model.HeroesList.Add(newCard);
	}

	public void CardSelectedFeedback(bool selected, DragDropHeroCard card)
	{
		TweenScale.Begin(card.gameObject, 0.1f, selected ? new Vector3(1.1f, 1.1f, 1f) : Vector3.one);
	}

	public void ShowHeroFeedback(bool show, Vector3 position, int heroId = -1)
	{
		heroFeedback.SetActive(show);
		if (!show)
			return;

		heroFeedback.transform.position = position;
		if (heroId != -1)
			heroFeedbackSprite.spriteName = "hero" + heroId;
	}

	public void ShowHighlightedSurface(Transform surface, bool hide)
	{
		surfaceHighlight.SetActive(!hide);
		if (!hide)
			surfaceHighlight.transform.position = surface.position;
	}

	public void ResizeItems()
	{
		sView.GetComponent<SVResizeItems>().Resize();
		grid.Reposition();
		sView.ResetPosition();
	}

	public void UpdateOrnaments(Faction faction)
	{
		foreach (UISprite ornament in ornaments)
			ornament.spriteName = EnumToSprite.FactionSpriteName(faction);
	}

	public void OnShowDescription(int playerHeroIndex)
	{
		ShowDescription(LocalGameData.HeroData.AllHeroes[playerHeroIndex].HeroStats, false);
	}

	/// <summary>
	/// The hero's description, to upgrade an owned hero or to buy one the player does not own.
	/// </summary>
	public void ShowDescription(HeroStats stats, bool canShowBuy)
	{
		string atkIconName = EnumToSprite.HeroAttackTypeSpriteName(stats.attackType) + "_" + EnumToSprite.RaritySpriteName(stats.rarity);
		panelInfo.SetActive(true);
		manager.model.HeroDescription.ShowDescription(stats, atkIconName, false, canShowBuy);
	}

	private void OnHeroPurchased(Faction faction)
	{
		foreach (GameObject card in manager.model.HeroesList)
			NGUITools.Destroy(card);
		manager.model.HeroesList.Clear();
		manager.controller.PopulateHeroesCards(faction);
	}

	private void OnHeroImproved()
	{
		foreach (DragDropHeroSurface surface in manager.controller.Surfaces)
		{
			if (surface.IsFull)
				surface.CreateHeroVisual(surface.PlayerHeroIndex);
		}
		foreach (GameObject card in manager.model.HeroesList)
		{
			HeroStats stats = card.GetComponent<DragDropHeroCard>().HeroStats;
			card.GetComponentsInChildren<HeroCardVisual>(true)[0].UpdateLevel(LocalGameData.HeroData.GetCurrentLevel(stats.heroID));
		}
	}
}
