using UnityEngine;

/// <summary>
/// The order of these values must match any stored or serialized values.
/// </summary>
public enum CardType
{
    NONE,
    ACTION,
    UNIT
}

/// <summary>
/// The integer values index BatlURL.cardEffectSpriteNames, so new entries go at the end.
/// </summary>
public enum CardEffects
{
    None,
    LifeAddition,
    LifePercent,
    ApCostReductionInAll,
    ApCostReductionInHand,
    ApCostReductionInRandomCard,
    HandMinus,
    HandPlus,
    Damaged,
    StatsBonus,
    StatsPenalty
}

public enum CardCategory
{
    NONE,
    FIREBALL,
    SUMMON,
    HEALTH,
    POISON,
    AFTERShOCK,
    SCAR,
    INVISIBILITY,
    DISCARD,
    DRAW,
    STUN,
    ANGERED,
    REFUGEE,
    BLESSED,
    HOLY_LIGHT,
    THUNDERBOLT,
    TREE_SWORD,
    WOLF,
    ARCHERS,
    BARAK,
    DEXTER,
    ELSA,
    ETHIR,
    GOHARY,
    HADZ,
    HUNTER,
    KRIMOS,
    MACUS,
    MASKED,
    MAXIMILIAN,
    ORC,
    PADRONE,
    SKELETON,
    SKILLAN,
    TIP,
    PIG,
    BLACKSMITH,
    GOBLIN,
    GRUT,
    MAGE,
    ZAP,
    MAGICAL_SCROLL,
    KILLER_BEE
}
