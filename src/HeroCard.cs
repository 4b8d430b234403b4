/*
 * Hero version of Card. SetVisuals stores the hero stats and runs a full refresh. UpdateVisuals
 * reads the hero's level and experience from local data, updates the base progress bar, and then
 * either refreshes only the level and stars or rebuilds the whole hero visual.
 */
using UnityEngine;

public class HeroCard : Card {
    [SerializeField] private HeroCardVisual heroCardVisual;
    /// <summary>
    /// Instance created from the prefab field above on the first read of HeroCardVisual, placed
    /// under cardContainer.
    /// </summary>
    private HeroCardVisual _heroCardVisual;
    public HeroStats CurrentHeroStats { get; private set; }

    public HeroCardVisual HeroCardVisual
    {
        get
        {
            if (_heroCardVisual == null)
            {
                _heroCardVisual = NGUITools.AddChild(cardContainer, heroCardVisual.gameObject).GetComponent<HeroCardVisual>();
            }
            return _heroCardVisual;
        }
    }

    #region public functions

    public void SetVisuals(HeroStats stats, bool isOwned = true)
    {
        CurrentHeroStats = stats;
        
        UpdateVisuals(false, isOwned);
    }

    public void UpdateVisuals(bool isLevelUpdate = true, bool isOwned = true)
    {
        int curLevel = LocalGameData.HeroData.GetCurrentLevel(CurrentHeroStats.heroID);
        
        // Progress is the currency experience measured against the requirement for the current
        // level in the meta table; for example, 120 of 200 fills the bar to 0.6.
        BaseVisuals(CurrentHeroStats.rarity, LocalGameData.CurrencyData.HeroExp, 
            LocalGameData.MetaData.HeroLevels[curLevel].HeroExp, curLevel, isOwned);

        if (isLevelUpdate) {
            HeroCardVisual.UpdateLevel(curLevel);
        }
        else
        {
            HeroCardVisual.SetVisuals(CurrentHeroStats, isOwned, curLevel);
            // The card anchors itself to its parent only on a full refresh, not on a level-only
            // update.
            gameObject.GetComponent<UIWidget>().SetAnchor(transform.parent);
        }
    }

    #endregion public functions
}
