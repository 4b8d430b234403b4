/*
 * Holds one serialized card effect entry: its effect kind, base value, level multiplier and
 * addition, rank addition and condition text. The values are set in the inspector and exposed
 * through read-only properties.
 */
using System;
using UnityEngine;

[Serializable]
public class CardEffectData
{
    [SerializeField]
    private CardEffects _cardEffect;
    [SerializeField]
    private int _effectValue;
    /// <summary>
    /// No code in this class combines the multiplier, the additions and the base value.
    /// </summary>
    [SerializeField]
    private float _levelMultiplier;
    [SerializeField]
    private float _levelAddition;
    [SerializeField]
    private string _conditionText;
    [SerializeField]
    private int _rankAddition;

    public CardEffects CardEffect
    {
        get
        {
            return _cardEffect;
        }
    }

    public int EffectValue
    {
        get
        {
            return _effectValue;
        }
    }

    public float LevelMultiplier
    {
        get
        {
            return _levelMultiplier;
        }
    }

    public float LevelAddition
    {
        get
        {
            return _levelAddition;
        }
    }

    public string ConditionText
    {
        get
        {
            return _conditionText;
        }
    }

    public int RankAddition
    {
        get
        {
            return _rankAddition;
        }
    }
}
