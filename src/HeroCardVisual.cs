/*
 * Draws a hero card. SetVisuals sets the faction, portrait, rarity frame and attack-icon sprites
 * from the hero stats and shows the level and stars. For an unowned hero, it also greys every
 * sprite and shows a diamond price chosen by rarity in place of the stars. The price setters
 * remember which price object is showing, so ShowHidePrice can toggle it later.
 */
using UnityEngine;

public class HeroCardVisual : MonoBehaviour
{
    [SerializeField] private UISprite factionSprite;
    [SerializeField] private UISprite heroSprite;
    [SerializeField] private UISprite frameSprite;
    [SerializeField] private UISprite atkIconSprite;
    [SerializeField] private UISprite[] rankSprites;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private GameObject goldPriceGo;
    [SerializeField] private UILabel goldPriceLabel;
    [SerializeField] private GameObject diamondPriceGo;
    [SerializeField] private UILabel diamondPriceLabel;

    private GameObject _currentPriceGo;
    [SerializeField] private string _starFullSpriteName = "star_full";
    [SerializeField] private string _starEmptySpriteName = "star_empty";

    public UISprite AtkIcon { get { return atkIconSprite; } }

    #region public functions

    /// <summary>
    /// Each price setter writes its label, shows its object, and makes that object the one
    /// ShowHidePrice toggles.
    /// </summary>
    public int GoldPrice { set { goldPriceLabel.text = value.ToString(); goldPriceGo.SetActive(true); _currentPriceGo = goldPriceGo; } }
    private int DiamondPrice { set { diamondPriceLabel.text = value.ToString(); diamondPriceGo.SetActive(true); _currentPriceGo = diamondPriceGo; } }
    

    public void SetVisuals(HeroStats stats, bool isOwned, int curLevel)
    {
        string raritySpriteName = EnumToSprite.RaritySpriteName(stats.rarity);
        string attackTypeSpriteName = EnumToSprite.HeroAttackTypeSpriteName(stats.attackType);
        string factionSpriteName = EnumToSprite.FactionSpriteName(stats.faction);

        factionSprite.spriteName = factionSpriteName;
        // The portrait sprite name is "hero" followed by the ID; for example, ID 4 gives "hero4".
        heroSprite.spriteName = $"hero{stats.heroID}";
        frameSprite.spriteName = string.Concat("frame_", raritySpriteName);
        atkIconSprite.spriteName = $"{attackTypeSpriteName}_{raritySpriteName}";

        UpdateLevel(curLevel);

        // Runs before a price is set. On the first call for an unowned hero, no price object is
        // recorded yet, so only the stars are hidden; the DiamondPrice setter below then shows the
        // price.
        ShowHidePrice(!isOwned);
        // Greys every child sprite of an unowned hero, and sets an owned hero's back to white.
        foreach(var sprite in gameObject.GetComponentsInChildren<UISprite>())
        {
            sprite.color = isOwned ? Color.white : Color.gray;
        }
        if (!isOwned)
        {
            // A rarity without a case here leaves the price unchanged.
            switch (stats.rarity)
            {
                case Rarity.Common: DiamondPrice = BatlURL.priceCommonHero; break;
                case Rarity.Rare: DiamondPrice = BatlURL.priceRareHero; break;
                case Rarity.UltraRare: DiamondPrice = BatlURL.priceUltraRareHero; break;
                case Rarity.Legendary: DiamondPrice = BatlURL.priceLegendaryHero; break;
            }
        }

        gameObject.GetComponent<UIWidget>().SetAnchor(transform.parent);
    }

    public void UpdateLevel(int curLevel)
    {
        // Converts the zero-based stored level for display; stars fill at displayed levels 10, 20
        // and 30, as on action cards.
        curLevel++;
        levelLabel.text = $"{LocalizationManager.GetKeys(LangKeys.Level)} {curLevel}";

        rankSprites[0].spriteName = curLevel >= 10 ? _starFullSpriteName : _starEmptySpriteName;
        rankSprites[1].spriteName = curLevel >= 20 ? _starFullSpriteName : _starEmptySpriteName;
        rankSprites[2].spriteName = curLevel >= 30 ? _starFullSpriteName : _starEmptySpriteName;
    }

    /// <summary>
    /// Passing true shows the recorded price and hides the stars; passing false does the reverse.
    /// </summary>
    public void ShowHidePrice(bool enable)
    {
        if (_currentPriceGo)
        {
            _currentPriceGo.SetActive(enable);
        }

        foreach (var item in rankSprites)
        {
            item.gameObject.SetActive(!enable);
        }
    }

    #endregion public functions
}
