/*
 * Shows a level-up popup that scales in and puts the player bonus percent on three labels. The
 * level label is set from the next currency change after the popup is enabled.
 */
using UnityEngine;
using Game.Backend.DataModels;

public class LevelUpFeedback : MonoBehaviour {


	[SerializeField] private GameObject levelUpPopup = null;
    [SerializeField] private UILabel levelLabel = null;
    [SerializeField] private UILabel goldLabel = null;
    [SerializeField] private UILabel diamondLabel = null;
    [SerializeField] private UILabel heroExpLabel = null;

    void OnEnable()
    {
        LocalGameData.CurrencyData.OnChangeMoney += RefreshLevelDisplay;

        // Scale resets to zero on each enable, so the 0.2 second ease-in tween replays from
        // nothing.
        levelUpPopup.transform.localScale = Vector3.zero;
        TweenScale.Begin(levelUpPopup, 0.2f, Vector3.one).method = UITweener.Method.EaseIn;
        string perc = "+" + LocalGameData.CurrencyData.PlayerBonus + "%";
        goldLabel.text = perc;
        diamondLabel.text = perc;
        heroExpLabel.text = perc;
    }

    void OnDisable()
    {
        LocalGameData.CurrencyData.OnChangeMoney -= RefreshLevelDisplay;
    }

    public void CloseFeedback()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Handles only the first currency change after enabling: it unsubscribes itself, then writes
    /// the reported level.
    /// </summary>
    private void RefreshLevelDisplay(int gold, int diamond, int heroExp = 0, int playerLevel = 0, int playerExp = 0)
    {
        LocalGameData.CurrencyData.OnChangeMoney -= RefreshLevelDisplay;
        levelLabel.text = playerLevel.ToString();
    }


}
