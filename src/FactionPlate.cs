using UnityEngine;

/// <summary>
/// Shows a faction's flag; the main plate also shows the faction's skill.
/// </summary>
public class FactionPlate : MonoBehaviour
{
	[SerializeField] private UISprite factionSprite;
	[SerializeField] private UILabel skillLabel;

	public Faction Faction { get; private set; }

	public void UpdateView(bool isMain, Faction faction)
	{
		Faction = faction;
		gameObject.SetActive(true);
		factionSprite.spriteName = EnumToSprite.FactionSpriteName(faction);
		skillLabel.text = Localization.Get("factionSkill_" + (int)faction);
		skillLabel.gameObject.SetActive(isMain);
	}
}
