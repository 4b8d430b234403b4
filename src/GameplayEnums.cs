using UnityEngine;

/// <summary>
/// It only has empty Unity lifecycle methods.
/// </summary>
public class GameplayEnums : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

/// <summary>
/// The integer values index BatlURL.factionSpriteNames, faction colour arrays and the
/// factionSkill_0..5 keys. Parsed by name from backend data.
/// </summary>
public enum Faction
{
    YELLOW,
    RED,
    GREEN,
    PURPLE,
    BLUE,
    NEUTRAL
}

/// <summary>
/// Parsed by name from backend data.
/// </summary>
public enum TargetType
{
    NONE,
    FRONT,
    BACK,
    FRONTROW,
    BACKROW,
    ALL,
    ALL_TEAM,
    FRONT_N_LEFT,
    FRONT_N_RIGHT,
    LINE,
    RANDOM,
    RANDOM_ALL,
    RANDOM_BACKROW,
    RANDOM_FRONTROW,
    SELF
}

/// <summary>
/// Parsed by name from backend data.
/// </summary>
public enum TeamType
{
    ALLY,
    ENEMY,
    ALL
}

/// <summary>
/// Attack modifier; parsed by name from backend data and used as a localization key.
/// </summary>
public enum Modifier
{
    NONE,
    FIRE,
    PIERCING,
    POISON,
    SPECTRAL,
    SPELL
}

/// <summary>
/// The integer values index BattleTextHandler.textColors.
/// </summary>
public enum EffectType
{
    NORMAL,
    BLOCK,
    CRITICAL,
    CRITICAL_N_BLOCK,
    FIRE,
    HEAL,
    POISON,
    SPECTRAL
}

public enum AttackType
{
    DAMAGE,
    HEAL,
    PHYSICAL
}

/// <summary>
/// Parsed by name from backend data.
/// </summary>
public enum HeroAttackType
{
    NONE,
    MELEE,
    RANGED,
    ONLY_RANGED,
    SPECIAL
}

/// <summary>
/// The integer values index per-rarity arrays (glow colours, particles, store costs, card
/// volumes). Parsed by name from backend data.
/// </summary>
public enum Rarity
{
    Common,
    Rare,
    UltraRare,
    Legendary
}

public enum GameMode
{
    RANKED,
    TRAINING,
    SINGLE_PLAYER_CUSTOM_MATCH
}

/// <summary>
/// MatchFSM starts the coroutine named after the current state, so every value names one. A match
/// waits in CheckOponent until the table sets Prematch.
/// </summary>
public enum FSMState
{
    CheckOponent,
    Prematch,
    StartMatch,
    Duel,
    Fast,
    EndMatch
}

/// <summary>
/// IAController starts the coroutine named after the current state, so every value names one.
/// </summary>
public enum IAState
{
    CARD_SETUP,
    CHECKING_CARD_AP,
    CHECKING_NEXT_ACTION,
    SWAP,
    USING_CARD,
    CHECKING_HERO_CONDITIONS,
    CHECKING_FRONT_ROW_TARGETS,
    GAME_ENDED
}

public enum IADifficulty
{
    EASY,
    MEDIUM,
    HARD
}

/// <summary>
/// Condition.conditionTypeID values, in the order of the condition icons in
/// BatlURL.cardEffectSpriteNames.
/// </summary>
public enum eCondition
{
    NONE,
    POISON,
    FREEZE,
    BURN,
    STUN
}

public enum EquipmentBreakType
{
    ATTACK,
    DAMAGE_TAKEN,
    BLOCK,
    TIMED,
    HERO_ATTACKED
}

public enum EquipmentEffectTrigger
{
    INSTANT,
    BLOCK,
    DAMAGE_TAKEN,
    HERO_ATTACKED,
    NEXT_ATTACK_START,
    NEXT_ATTACK_END,
    ON_CRITICAL
}

public enum EquipmentEffectType
{
    IMMUNITY,
    APPLY_CONDITION_SELF,
    APPLY_CONDITION_TARGET,
    CHANGE_ATTACK_MODIFIER,
    DO_ACTION,
    TRIGGER_BOOST_STAT
}

public enum AdaptableStats
{
    ATTACK,
    ATTACK_SPEED,
    BLOCK_CHANCE,
    CRITICAL_CHANCE,
    RESISTENCE,
    ARMOR
}

public enum ActionSlotType
{
    SWITCH
}

public enum SwipeDirection
{
    DOWN
}

public enum SpecialEquipmentRequirement
{
    EQUAL_TARGET_COMBO
}

public enum CardTargets
{
    None,
    All,
    FrontRow,
    FrontSingle,
    BackRow,
    BackSingle,
    MiddleLine,
    RightLine,
    LeftLine
}

public enum MatchResult
{
    Victory,
    Defeat,
    Draw,
    Timeout
}

/// <summary>
/// Forge booster grades; the integer values are the forge BoosterType indexes 0 to 3.
/// </summary>
public enum BoosterGrade
{
    Common,
    Uncommon,
    Rare,
    UltraRare
}
