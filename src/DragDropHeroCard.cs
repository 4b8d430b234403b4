using UnityEngine;

/// <summary>
/// A hero card in the tavern grid. Starting a drag on an owned hero selects it in the
/// TavernController, which places it on the surface where the touch ends; a tap shows its
/// description.
/// </summary>
public class DragDropHeroCard : UIDragDropItem
{
	/// <summary>
	/// Index in HeroData.AllHeroes, or -1 for a hero the player does not own.
	/// </summary>
	public int PlayerHeroIndex { get; private set; }

	public HeroStats HeroStats { get; private set; }

	public void Init(int playerHeroIndex, int heroId)
	{
		PlayerHeroIndex = playerHeroIndex;
		HeroStats = playerHeroIndex != -1
			? LocalGameData.HeroData.AllHeroes[playerHeroIndex].HeroStats
			: CachedResources.GetCachedHeroes()[heroId];
	}

	private void OnClick()
	{
		FindObjectOfType<TavernManager>().view.ShowDescription(HeroStats, PlayerHeroIndex == -1);
	}

	protected override void OnDragDropStart()
	{
		base.OnDragDropStart();
		if (PlayerHeroIndex != -1)
			FindObjectOfType<TavernManager>().controller.OnCardDragged(this);
	}
}
