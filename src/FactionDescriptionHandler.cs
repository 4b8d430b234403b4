/*
 * Fills and opens a popup describing one faction. The title and body come from localized keys
 * picked per faction, the title takes a colour from factionColors, and every flag and icon sprite
 * is renamed from a colour word set in the same branch. Opening and closing also set
 * Modals.I.isPopupOpen, and Escape closes the popup unless a tutorial is running.
 */
using UnityEngine;
using UnityEngine.UI;
using com.dod.standards;

public class FactionDescriptionHandler : MonoBehaviour
{
    [SerializeField] UISprite[] icons;
    [SerializeField] UISprite[] flags;
    [SerializeField] UILabel      title;
    [SerializeField] UILabel      body;
    [SerializeField] Color[]      factionColors;

    /// <summary>
    /// Colour word used to build sprite names, e.g. RED gives "faction_red" and "icon_red". If a
    /// faction matches no branch, the word left by the previous call is reused.
    /// </summary>
    string factionColorName;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !Modals.I.HasInitTutorial)
            Close();
    }

    #region Methods
    public void Close()
    {
        Modals.I.isPopupOpen = false;
        gameObject.SetActive(false);
    }

    public void ShowDescription(Faction faction)
    {
        Modals.I.isPopupOpen = true;
        gameObject.SetActive(true);

        if (faction == Faction.YELLOW)
        {
            title.text = LocalizationManager.GetKeys(LangKeys.FactionYellow);
            body.text = LocalizationManager.GetKeys(LangKeys.factionSkill_0);
            factionColorName = "yellow";
        }
        else if (faction == Faction.RED)
        {
            title.text = LocalizationManager.GetKeys(LangKeys.FactionRed);
            body.text = LocalizationManager.GetKeys(LangKeys.factionSkill_1);
            factionColorName = "red";
        }
        else if (faction == Faction.GREEN)
        {
            title.text = LocalizationManager.GetKeys(LangKeys.FactionGreen);
            body.text = LocalizationManager.GetKeys(LangKeys.factionSkill_2);
            factionColorName = "green";
        }
        else if (faction == Faction.PURPLE)
        {
            title.text = LocalizationManager.GetKeys(LangKeys.FactionPurple);
            body.text = LocalizationManager.GetKeys(LangKeys.factionSkill_3);
            factionColorName = "purple";
        }
        else if (faction == Faction.BLUE)
        {
            title.text = LocalizationManager.GetKeys(LangKeys.FactionBlue);
            body.text = LocalizationManager.GetKeys(LangKeys.factionSkill_4);
            factionColorName = "blue";
        }
        else if (faction == Faction.NEUTRAL)
        {
            title.text = LocalizationManager.GetKeys(LangKeys.FactionNeutral);
            body.text = LocalizationManager.GetKeys(LangKeys.factionSkill_5);
            factionColorName = "neutral";
        }

        // Indexed by the faction's numeric value, so factionColors must follow Faction's order and
        // hold an entry for every faction that can be shown.
        title.color = factionColors[(int)faction];
        foreach (UISprite flag in flags)
            flag.spriteName = "faction_" + factionColorName;

        foreach (UISprite icon in icons)
            icon.spriteName = "icon_" + factionColorName;
    }
    #endregion
}
