/*
 * Loads one hero's combat and shop stats from a GameSparks event keyed by heroID and exposes
 * localized text and the hero's components. Refresh is asynchronous: the public fields keep their
 * previous or Inspector values until the server callback runs and overwrites them. The name,
 * description and skill properties build localization keys from heroID. The HeroAttack property
 * and GetCharacterSkeleton give access to sibling components and to the two skeleton variants.
 */
using System;
using System.Linq;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Spine.Unity;

public class HeroStats : MonoBehaviour
{
    /// <summary>
    /// Inspector defaults that stay in effect until a successful Refresh response replaces them
    /// with server values.
    /// </summary>
    public float criticalMultiplier = 1.1f;
    public float blockReduction = 0.8f;

    public int HP;
    public int armor;
    public int maxArmor;
    public int bodyHP;
	public HeroAttackType attackType;
    public int attackValue;
    public float attackDelay;
    public float criticalChance;
    public float blockChance;
    /// <summary>
    /// Replaced as a whole array by Refresh, and only when the response contains a "resistences"
    /// list.
    /// </summary>
    public Resistence[] resistences;
    public int price;
    public int heroID;
    public Faction faction;
    public Rarity rarity;
    public bool untargetableByEquipments;
    public bool isBlocked;

    /// <summary>
    /// Expects two entries: index 0 is the skeleton shown for an opponent's hero and index 1 is the
    /// one shown for the local player's hero.
    /// </summary>
    [SerializeField] private SkeletonAnimation[] _skeletonAnimations;

    private HeroAttack m_heroAttack;

    public void Refresh()
	{
        // Sends the request and returns at once. The lambda runs later when the response arrives,
        // so code reading these fields straight after calling Refresh still sees the old values.
        new LogEventRequest().SetEventKey("REQUEST_HERO_STATS").SetEventAttribute("heroID", heroID).Send((response) => 
        {
            if (!response.HasErrors)
            {
                // Each field is read from the "heroStats" object in the response's script data.
                // Numbers go through Convert and enums through Enum.Parse on their text form.
                HP = Convert.ToInt32(response.ScriptData.GetGSData("heroStats").BaseData["HP"]);
                armor = Convert.ToInt32(response.ScriptData.GetGSData("heroStats").BaseData["armor"]);
                maxArmor = Convert.ToInt32(response.ScriptData.GetGSData("heroStats").BaseData["maxArmor"]);
                bodyHP = Convert.ToInt32(response.ScriptData.GetGSData("heroStats").BaseData["bodyHP"]);
                attackType = (HeroAttackType)Enum.Parse(typeof(HeroAttackType), response.ScriptData.GetGSData("heroStats").BaseData["attackType"].ToString());
                attackDelay = Convert.ToSingle(response.ScriptData.GetGSData("heroStats").BaseData["attackDelay"]);
                attackValue = Convert.ToInt32(response.ScriptData.GetGSData("heroStats").BaseData["attackValue"]);
                criticalChance = Convert.ToSingle(response.ScriptData.GetGSData("heroStats").BaseData["criticalChance"]);
                criticalMultiplier = Convert.ToSingle(response.ScriptData.GetGSData("heroStats").BaseData["criticalMultiplier"]);
                blockChance = Convert.ToSingle(response.ScriptData.GetGSData("heroStats").BaseData["blockChance"]);
                blockReduction = Convert.ToSingle(response.ScriptData.GetGSData("heroStats").BaseData["blockReduction"]);
                price = Convert.ToInt32(response.ScriptData.GetGSData("heroStats").BaseData["price"]);
                faction = (Faction)Enum.Parse(typeof(Faction), response.ScriptData.GetGSData("heroStats").BaseData["faction"].ToString());
                rarity = (Rarity)Enum.Parse(typeof(Rarity), response.ScriptData.GetGSData("heroStats").BaseData["rarity"].ToString());
                untargetableByEquipments = Convert.ToBoolean(response.ScriptData.GetGSData("heroStats").BaseData["untargetableByEquipments"]);
                isBlocked = Convert.ToBoolean(response.ScriptData.GetGSData("heroStats").BaseData["isBlocked"]);

                // If the key is absent, the existing resistences array is kept rather than
                // cleared.
                if(response.ScriptData.GetGSData("heroStats").ContainsKey("resistences"))
                {
                    // Projects each entry of the list into a new Resistence, parsing its
                    // attackModifier by name and its reduction as a float.
                    resistences = response.ScriptData.GetGSData("heroStats").GetGSDataList("resistences").Select(r =>
                        new Resistence()
                        {
                            attackModifier = (Modifier)Enum.Parse(typeof(Modifier), r.BaseData["attackModifier"].ToString()),
                            reduction = Convert.ToSingle(r.BaseData["reduction"])
                        }).ToArray();
                }
            }
            else
            {
                // On an error response no field is changed and only this error is logged.
                Debug.LogErrorFormat("Hero ID {0} not found in metadata collection", heroID);
            }
        });
	}

    public string heroName
    {
        get
        {
            // The key is built from heroID, so hero 12 reads "char12_name".
            return Localization.Get(("char" + heroID + "_name"), true);
        }
    }

    public string description
    {
        get
        {
            return Localization.Get(("char" + heroID + "_desc"), true);
        }
    }

    public string skill
    {
        get
        {
            // Uses the "_desc2" suffix, so hero 12 reads "char12_desc2".
            return Localization.Get(("char" + heroID + "_desc2"), true);
        }
    }

    public HeroAttack HeroAttack
    {
        get
        {
            // Caches the component on first use. If no HeroAttack is attached, the field stays
            // null and the lookup repeats on each access.
            if (m_heroAttack == null)
            {
                m_heroAttack = gameObject.GetComponent<HeroAttack>();
            }
            return m_heroAttack;
        }
    }

    public SkeletonAnimation GetCharacterSkeleton(bool isMine)
    {
        // Shows exactly one of the two skeletons and returns it. Calling with isMine true
        // activates index 1, deactivates index 0 and returns index 1.
        if (_skeletonAnimations != null && _skeletonAnimations.Length > 0)
        {
            _skeletonAnimations[0].gameObject.SetActive(!isMine);
            _skeletonAnimations[1].gameObject.SetActive(isMine);

            return isMine ? _skeletonAnimations[1] : _skeletonAnimations[0];
        }
        // Returns null when no skeletons are assigned; no object is shown or hidden in that case.
        return null;
    }
}
