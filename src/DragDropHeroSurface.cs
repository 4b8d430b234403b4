using System;
using UnityEngine;

/// <summary>
/// One of the six team slots in the tavern. It shows the hero placed on it in HeroVisual (a
/// child with a HeroCardVisual), hidden while the slot is empty.
/// </summary>
public class DragDropHeroSurface : MonoBehaviour
{
	[SerializeField] private UIButton buttonInfo;
	[SerializeField] private GameObject heroVisual;

	private bool _isFull;

	public Action<int> OnShowDescription;

	public UIButton ButtonInfo
	{
		get { return buttonInfo; }
	}

	public GameObject HeroVisual
	{
		get { return heroVisual; }
	}

	/// <summary>
	/// Index in HeroData.AllHeroes of the hero on this slot, or -1.
	/// </summary>
	public int PlayerHeroIndex { get; private set; } = -1;

	public HeroStats HeroStats
	{
		get { return LocalGameData.HeroData.AllHeroes[PlayerHeroIndex].HeroStats; }
	}

	public int HeroID
	{
		get { return HeroStats.heroID; }
	}

	/// <summary>
	/// Emptying the slot hides the hero and its info button.
	/// </summary>
	public bool IsFull
	{
		get { return _isFull; }
		set
		{
			_isFull = value;
			if (!_isFull)
				PlayerHeroIndex = -1;
			heroVisual.SetActive(_isFull);
			buttonInfo.gameObject.SetActive(_isFull);
		}
	}

	private void Start()
	{
		EventDelegate.Add(buttonInfo.onClick, OnClickInfo);
	}

	public void CreateHeroVisual(int playerHeroIndex)
	{
		PlayerHeroIndex = playerHeroIndex;
		IsFull = true;
		heroVisual.GetComponentInChildren<HeroCardVisual>().SetVisuals(HeroStats, true, LocalGameData.HeroData.GetCurrentLevel(HeroID));
	}

	/// <summary>
	/// Exchanges heroes with the other slot. The hero visuals have already been moved to each
	/// other's place, so they are exchanged with the heroes.
	/// </summary>
	public void Swap(DragDropHeroSurface other)
	{
		var index = PlayerHeroIndex;
		var full = _isFull;
		var visual = heroVisual;

		PlayerHeroIndex = other.PlayerHeroIndex;
		_isFull = other._isFull;
		heroVisual = other.heroVisual;

		other.PlayerHeroIndex = index;
		other._isFull = full;
		other.heroVisual = visual;

		heroVisual.transform.SetParent(transform);
		other.heroVisual.transform.SetParent(other.transform);
		buttonInfo.gameObject.SetActive(_isFull);
		other.buttonInfo.gameObject.SetActive(other._isFull);
	}

	private void OnClickInfo()
	{
		if (_isFull && OnShowDescription != null)
			OnShowDescription(PlayerHeroIndex);
	}
}
