/*
 * Shows the player's profile stats: name, level bar and favorite card are refreshed on every
 * OnEnable, while stars, match counts, card counts and average powers are set once in Start.
 * Closing, on Escape too, just deactivates the object.
 */
using UnityEngine;
using System.Linq;

public class PopupProfile : MonoBehaviour, IClosable
{
    [SerializeField] private UILabel playerNameLabel;
    [SerializeField] private UILabel totalStarsLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UISprite levelBarSprite;
    [SerializeField] private UILabel victoriesLabel;
    [SerializeField] private UILabel defeatsLabel;
    [SerializeField] private UILabel favoriteCardLabel;
    [SerializeField] private UILabel cardsFoundLabel;
    [SerializeField] private UILabel teamPowerLabel;
    [SerializeField] private UILabel deckPowerLabel;

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        playerNameLabel.text = LocalGameData.PersonalData.PlayerName;

        var level = LocalGameData.CurrencyData.PlayerLevel;
        levelLabel.text = level.ToString();
        // Each level spans 5 exp, so the bar shows progress inside the current level; e.g. level 3
        // with 12 exp gives 12 - 10 = 2 and a fill of 0.4.
        var relativeExp = LocalGameData.CurrencyData.PlayerExp - (5 * (level - 1));
        levelBarSprite.fillAmount = relativeExp / 5.0f;

        var favCardId = LocalGameData.RankingData.FavoriteCardId;
        // An id of 0 means no favorite and shows a dash; otherwise the name comes from the first
        // cached card with that id.
        favoriteCardLabel.text = favCardId == 0 ? "-" : CachedResources.GetCachedCards().Values.First(x => x.CardID == favCardId).cardName;
    }

    private void Start()
    {
        totalStarsLabel.text = LocalGameData.RankingData.Stars.ToString();
        victoriesLabel.text = LocalGameData.RankingData.MatchesWon.ToString();
        defeatsLabel.text = LocalGameData.RankingData.MatchesLost.ToString();
        var totalCards = LocalGameData.DeckData.TotalCardsList.Length;
        var totalUnlocked = CachedResources.GetCachedCards().Values.Count(x => !x.isBlocked);
        // Clamping with totalCards as the minimum makes the denominator the larger of the two
        // counts, e.g. 12 owned and 10 unlocked shows 12/12.
        cardsFoundLabel.text = string.Format("{0}/{1}", totalCards, Mathf.Clamp(totalUnlocked, totalCards, int.MaxValue));
        teamPowerLabel.text = LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel().ToString("N1");
        deckPowerLabel.text = LocalGameData.DeckData.GetCurrentDeckAverageLevel().ToString("N1");
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClosePopup();
        }
    }
}
