/*
 * Holds one card's definition and runtime state: targeting, type, rarity, level, AP cost, visual
 * effects, and the localized name and description. Awake records the serialized AP cost as the
 * default, which the card view compares against when colouring the cost. The apCost setter clamps
 * the value to 0–10 and raises OnApCostChanged. Refresh asks GameSparks for the card's stats by
 * ID, overwrites fields from the reply, takes the level from local deck data and raises
 * onDataLoaded, which BaseAction uses to rescale its level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CardModel : MonoBehaviour
{
    public Action<CardModel, CardViewController> OnClicked;
    public Action<int, int> OnCardUsed;
    [SerializeField] private int cardID;
    [SerializeField] private string spriteName;
    [SerializeField] private ActionCardVisual cardVisual;
    [SerializeField] private int m_apCost;
    public Action OnApCostChanged;

    public CardType cardType;
    public TeamType teamTarget;
    public TargetType targetType;
    public enum CardAttackType{
        MELEE, RANGED, SPECIAL, NONE
    }

    public CardAttackType attackType;
    public Rarity rarity;
    public bool negativeHighlight;
    public bool PersistentEffect;
    public bool isBlocked;
	[HideInInspector]
	public bool isHuman = true;
    public int level;
    public Action onDataLoaded;
    [HideInInspector]
    public int defaultApCost;
	[HideInInspector]
	public List<Slot> possibleTargets;

	public GameObject[] visualEffects;

    //CARD DESCRIPTION RELATED
    [Header("CARD DESCRIPTION RELATED")]
    public CardEffectData[] cardEffectDatas;
    public CardTargets cardTarget;
    public AttackType targetAttackType;

    public string cardName
    {
        get
        {
            // The key is built from the ID; card 12 reads "card12_name".
            return Localization.Get("card" + cardID + "_name");
        }

    }

    //Localized using key "card{cardID}_desc"
    public string cardDescription
    {
        get
        {
            return Localization.Get("card" + cardID + "_desc");
        }
    }

    public int CardID
    {
        get
        {
			return cardID;
        }
    }

    public string SpriteName
    {
        get
        {
            return spriteName;
        }
    }

    public ActionCardVisual CardVisual
    {
        get
        {
            return cardVisual;
        }
    }


	int m_slotIndex;
	public int SlotIndex{
		get{
			return m_slotIndex;
		}
		set{
			m_slotIndex = value;
		}
	}

    public int apCost
    {
        get
        {
            return m_apCost;
        }
        set
        {
            // Stores the value first and then clamps it, so 14 becomes 10 and -3 becomes 0. The
            // listener runs on every set, even when the value is unchanged.
            m_apCost = value;
			Debug.Log ("Changing AP Cost to: " + value +" " + m_apCost);
            if (m_apCost < 0)
            {
                m_apCost = 0;
            }
            if (m_apCost > 10)
            {
                m_apCost = 10;
            }

            if(OnApCostChanged != null)
            {
                OnApCostChanged();
            }
        }
    }

    private void Awake()
    {
        // Snapshot of the serialized cost before any change, used as the baseline for cost
        // colouring.
        defaultApCost = m_apCost;
		possibleTargets = new List<Slot> ();
    }

    [ContextMenu("Log")]
    public void Log()
    {
        // Booleans are lowercased and visual effect names are joined with commas, with "null" for
        // missing entries; print then wraps the text in braces.
        string output = string.Format("\"cardID\":{0},\"spriteName\":\"{1}\",\"cardType\":\"{2}\",\"teamTarget\":\"{3}\",\"targetType\":\"{4}\",\"negativeHighlight\":\"{5}\",\"persistentEffect\":{6},\"defaultApCost\":{7},\"attackType\":\"{8}\",\"rarity\":\"{9}\",\"isBlocked\":{10},\"visualEffects\":[{11}]",
            cardID, spriteName, cardType, teamTarget,
            targetType, negativeHighlight.ToString().ToLower(), PersistentEffect.ToString().ToLower(),
            m_apCost, attackType, rarity, isBlocked.ToString().ToLower(), visualEffects.Length > 0 ? visualEffects.Select(x => x != null ? x.name : "null").Aggregate((x, y) => x + "," + y) : string.Empty);

        print("{" + output + "}");

    }

    public void Refresh()
    {
        GameSparks.Api.Requests.LogEventRequest request = new GameSparks.Api.Requests.LogEventRequest();

        request.SetEventKey("REQUEST_CARD_STATS").SetEventAttribute("cardID", cardID);

        // Each enum field in the reply must name a member of its enum, because it is read with
        // Enum.Parse.
        request.Send(x => {
            if (!x.HasErrors)
            {
                spriteName = x.ScriptData.GetGSData("cardModel").BaseData["spriteName"].ToString();
                cardType = (CardType)Enum.Parse(typeof(CardType), x.ScriptData.GetGSData("cardModel").BaseData["cardType"].ToString());
                teamTarget = (TeamType)Enum.Parse(typeof(TeamType), x.ScriptData.GetGSData("cardModel").BaseData["teamTarget"].ToString());
                targetType = (TargetType)Enum.Parse(typeof(TargetType), x.ScriptData.GetGSData("cardModel").BaseData["targetType"].ToString());
                negativeHighlight = Convert.ToBoolean(x.ScriptData.GetGSData("cardModel").BaseData["negativeHighlight"]);
                PersistentEffect = Convert.ToBoolean(x.ScriptData.GetGSData("cardModel").BaseData["persistentEffect"]);
                // Only the default cost is taken from the reply; the current apCost keeps its
                // value.
                defaultApCost = Convert.ToInt32(x.ScriptData.GetGSData("cardModel").BaseData["defaultApCost"]);
                attackType = (CardAttackType)Enum.Parse(typeof(CardAttackType), x.ScriptData.GetGSData("cardModel").BaseData["attackType"].ToString());
                rarity = (Rarity)Enum.Parse(typeof(Rarity), x.ScriptData.GetGSData("cardModel").BaseData["rarity"].ToString());
                isBlocked = Convert.ToBoolean(x.ScriptData.GetGSData("cardModel").BaseData["isBlocked"]);

                // Each listed name is loaded from Resources/Effects; a name that is not found
                // leaves a null entry.
                visualEffects = x.ScriptData.GetGSData("cardModel").GetStringList("visualEffects").Select(r => Resources.Load<GameObject>("Effects/" + r)).ToArray();

                // The level comes from local deck data, not from the reply, and is set before
                // onDataLoaded runs.
                level = LocalGameData.DeckData.GetCardLevelById(cardID);

                if (onDataLoaded != null)
                {
                    onDataLoaded();
                }

            }
            else
            {
                Debug.LogErrorFormat("Card ID {0} not found in metadata collection", CardID);
            }
        });
    }


}
