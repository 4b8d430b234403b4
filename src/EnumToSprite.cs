/// <summary>
/// Sprite names for enum values. Rarity and attack type names are combined by the callers, e.g.
/// "frame_rare" or "melee_legendary".
/// </summary>
public static class EnumToSprite
{
	public static string RaritySpriteName(Rarity rarity)
	{
		switch (rarity)
		{
			case Rarity.Rare: return "rare";
			case Rarity.UltraRare: return "ultrarare";
			case Rarity.Legendary: return "legendary";
			default: return "common";
		}
	}

	public static string HeroAttackTypeSpriteName(HeroAttackType attackType)
	{
		switch (attackType)
		{
			case HeroAttackType.MELEE: return "melee";
			case HeroAttackType.RANGED:
			case HeroAttackType.ONLY_RANGED: return "ranged";
			case HeroAttackType.SPECIAL: return "special";
			default: return "none";
		}
	}

	public static string FactionSpriteName(Faction faction)
	{
		return BatlURL.factionSpriteNames[(int)faction];
	}
}
