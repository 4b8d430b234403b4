/*
 * Enumerations for card types, card effects and categories, currencies, the tutorial king's mood
 * and localization keys. Several are used by their integer values, so reordering members changes
 * what they index.
 */
using UnityEngine;

public enum CardType
{
    NONE,
    ACTION,
    UNIT,
    INSTANT,
    TARGETABLE
}

/// <summary>
/// OnSelectedCard hides effect rows whose effect is None and uses each effect's integer value to
/// index BatlURL.cardEffectSpriteNames, so member order must follow that array.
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

/// <summary>
/// The integer values index CurrenciesFeedback's label, sprite and colour arrays (3 is PlayerExp).
/// </summary>
public enum Currency
{
    Gold,
    Diamond,
    HeroExp,
    PlayerExp,
    Money
}

/// <summary>
/// The king's mood on the tutorial popup.
/// </summary>
public enum King
{
    Happy,
    Sad,
    Surprised
}

/// <summary>
/// Localization keys for LocalizationManager.GetKeys; each name is the key itself.
/// </summary>
public enum LangKeys
{
    /// <summary>
    /// Because each name is the key, renaming or re-casing a member changes which localization key
    /// is requested.
    /// </summary>
    None,
    Ok,
    Yes,
    No,
    ConfirmPayment,
    Retry,
    SomethingWrong,
    RecoverIdNotFound,
    Max,
    Shop,
    Level,
    VideoCongratulations,
    ShopCardsRefresh,
    PleaseChooseNick,
    NotAuthenticated,
    NoConnection,
    ForgeUnlockCongratulations,
    Forge,
    ConfirmExit,
    AtRank,
    factionSkill_0,
    factionSkill_1,
    factionSkill_2,
    factionSkill_3,
    factionSkill_4,
    factionSkill_5,
    Weakness,
    WatchVideoPopup,
    Update,
    Unlock,
    TooltipHeroRangedStyle,
    TooltipHeroMeleeStyle,
    Special,
    Ranged,
    Or,
    NoNews,
    NoGold,
    NoDiamond,
    NextReward,
    Melee,
    Immune,
    Hit,
    Highscore,
    Heal,
    GetDailyReward,
    GameOutdated,
    FactionYellow,
    FactionRed,
    FactionPurple,
    FactionNeutral,
    FactionGreen,
    FactionBlue,
    ConfirmRecoverAccount,
    CompleteTeam,
    CompleteDeck,
    Chance,
    CardUltraRareGuaranteed,
    CardRareGuaranteed,
    Booster1Desc,
    TutorialTavern,
    TutorialSwap,
    TutorialBack,
    TutorialCaravan,
    TutorialHire,
    TutorialBlacksmith,
    TutorialForge,
    TutorialCollect,
    TutorialArena,
    TutorialNickname,
    TutorialHeroUpgrade,
    TutorialHeroInfo,
    TutorialCardUpgrade
}
