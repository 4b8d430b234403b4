/*
 * Base component for collectible cards that shows progress toward the next upgrade. BaseVisuals
 * picks a rarity-specific base sprite, fills a bar and label from the current and required
 * progress, and sets CanUpgrade. In the tavern and deck screens, for owned cards, it also shows or
 * hides a level-up indicator that is created from a prefab on first need. HeroCard calls it with
 * hero experience.
 */
using UnityEngine;

public class Card : MonoBehaviour {
    [SerializeField] protected GameObject cardContainer;
    [SerializeField] private UISprite baseSprite;
    [SerializeField] private UISprite barSprite;
    [SerializeField] private UILabel progressLabel;
    [SerializeField] private GameObject levelUpContainer;
    [SerializeField] private GameObject levelUpPrefab;

    private GameObject _levelUp;

    public bool CanUpgrade { get; private set; }

    #region private functions

    protected void BaseVisuals(Rarity rarity, int curProgress, int nextProgress, int curLevel, bool isOwned = true)
    {
        string frameBaseSpriteName = string.Concat("exp_", EnumToSprite.RaritySpriteName(rarity));
        baseSprite.spriteName = frameBaseSpriteName;
        // Stored level 29 is treated as the cap: at 29 and above the bar is full and the label
        // shows the localized max text.
        if (curLevel < 29)
        {
            // For example, 30 of 50 shows "30/50" with a fill of 0.6; a zero requirement leaves
            // the label empty.
            progressLabel.text = nextProgress == 0 ? string.Empty : $"{curProgress}/{nextProgress}";
            barSprite.fillAmount = (float)curProgress/nextProgress;
        }
        else
        {
            progressLabel.text = LocalizationManager.GetKeys(LangKeys.Max);
            barSprite.fillAmount = 1;
        }

        // An upgrade requires a level below the cap and a full bar; for example, 50/50 at level 5
        // qualifies, but level 29 never does.
        CanUpgrade = curLevel < 29 && barSprite.fillAmount >= 1;

        // Outside those two scenes, or for unowned cards, the indicator is left in whatever state
        // it already had.
        if ((isOwned && (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(SceneLoader.sceneTavern) 
             || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(SceneLoader.sceneDeckScreen))))
        {
            if (CanUpgrade)
            {
                // The indicator is created only once under levelUpContainer and is then just shown
                // or hidden.
                if (_levelUp == null)
                {
                    _levelUp = NGUITools.AddChild(levelUpContainer, levelUpPrefab);

                }
                else
                {
                    _levelUp.SetActive(true);
                }
            }
            else
            {
                if (_levelUp != null)
                {
                    _levelUp.SetActive(false);
                }
            }
        }
    }
   #endregion private functions
}
