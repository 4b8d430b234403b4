/*
 * Builds the quests popup: a grid of daily missions and a grid of fixed achievement series, both
 * laid out in a table inside a scroll view. Start waits a frame for the panel size, builds each
 * item from a prefab, then repositions the table. Collecting an item removes a daily one, or swaps
 * a fixed one for the next unearned achievement of its series, and may start the hero upgrade
 * tutorial. While enabled, the hero exp label follows currency changes and a coroutine refreshes
 * an open daily tooltip every 20 seconds so its countdown stays current.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Game.Backend.DataModels;
using com.zaltelio.standards;

public class PopupQuests : MonoBehaviour, IClosable
{
    [SerializeField] private QuestsAlert _questAlert;
    [SerializeField] private GameObject _questPrefab;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private UITable _table;
    [SerializeField] private UIGrid _gridDaily;
    [SerializeField] private UIGrid _gridFixed;
    [SerializeField] private Transform _dailyTitle;
    [SerializeField] private UILabel _heroExpLabel;
    [SerializeField] private GameObject _heroExpContainer;

    /// <summary>
    /// Width given to every quest item, taken from the panel width in Start; it also sets the grid
    /// cell height.
    /// </summary>
    private int _itemsWidth;
    private IEnumerator _timeUpdateCoroutine;
    /// <summary>
    /// Cached so the refresh loop does not allocate a new wait on each pass.
    /// </summary>
    private WaitForSeconds _wait = new WaitForSeconds(20f);
    /// <summary>
    /// Localized daily tooltip text, also used to recognise whether the open tooltip is the daily
    /// one.
    /// </summary>
    private string _tooltipLocalization;

    public GameObject HeroExpContainer { get { return _heroExpContainer; } }

    #region MONOBEHAVIOURS
    private void OnEnable()
    {
        _heroExpLabel.text = LocalGameData.CurrencyData.HeroExp.ToString();
        _table.Reposition();
        LocalGameData.CurrencyData.OnChangeMoney += RefreshMoneyDisplay;

        // The same enumerator is kept across disables, so enabling again resumes the loop where it
        // stopped rather than starting a new one.
        if (_timeUpdateCoroutine == null)
            _timeUpdateCoroutine = WaitTimeUpdate();

        StartCoroutine(_timeUpdateCoroutine);
    }

    private void OnDisable()
    {
        LocalGameData.CurrencyData.OnChangeMoney -= RefreshMoneyDisplay;
        StopCoroutine(_timeUpdateCoroutine);
    }

    private IEnumerator Start()
    {
        _tooltipLocalization = Localization.Get("TooltipDailyMission", true);
        _scrollView.ResetPosition();
        yield return new WaitForEndOfFrame();
        // Read after the end-of-frame wait so the panel has its size; 26 units are taken off, e.g.
        // a panel 626 wide gives items 600 wide.
        _itemsWidth = Mathf.FloorToInt(_scrollView.panel.width - 26f);
        PopulateDailyQuests(_gridDaily);
        // Each call adds at most one item, the next unearned achievement of the series whose short
        // code starts with that prefix.
        PopulateFixedQuests(_gridFixed, "win");
        PopulateFixedQuests(_gridFixed, "battle");
        PopulateFixedQuests(_gridFixed, "forge");
        PopulateFixedQuests(_gridFixed, "hire");
        PopulateFixedQuests(_gridFixed, "reach");
        PopulateFixedQuests(_gridFixed, "unlock");
        yield return new WaitForEndOfFrame();
        _table.Reposition();
    }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape) || Singleton<Modals>.Instance.HasInitTutorial)
        {
            return;
        }
        ClosePopup();
    }
    #endregion MONOBEHAVIOURS

    #region CALLBACKS
    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    private void RefreshMoneyDisplay(int gold, int diamond, int heroExp, int playerLevel, int playerExp)
    {
        _heroExpLabel.text = heroExp.ToString();
    }

    private int GetMaxProgress(string shortCode)
    {
        switch (shortCode)
        {
            // Daily missions store progress as a fraction, so this is the count it is scaled to;
            // unknown types give 0 and thus a progress of 0.
            case "completeRewards":
                return LocalGameData.GeneralData.RewardsResources.Length;
            case "battle3":
            case "battle3faction":
            case "useHero3": return 3;
            case "battle5":
            case "battle5faction":
            case "useHero5": return 5;
            default: return 0;
        }
    }

    private void PopulateDailyQuests(UIGrid grid)
    {
        var missions = LocalGameData.GeneralData.Missions;

        if (missions == null)
        {
            return;
        }

        for (int i = 0; i < missions.Length; i++)
        {
            var mission = missions[i];
            if (mission.HasEarned)
            {
                continue;
            }

            var questItem = CreateQuestItem(grid.gameObject);
            var maxProgress = GetMaxProgress(mission.Type);
            // E.g. a fraction of 0.67 on a battle3 mission gives floor(2.01) = 2 of 3.
            var progress = Mathf.FloorToInt(mission.Progress * maxProgress);
            SetQuestItem(questItem, mission.Type, mission.Type, progress, maxProgress, mission.Parameter, mission.Gold, mission.Diamond, mission.HeroExp, true);
        }

        SetupGrid(grid);
    }

    private void PopulateFixedQuests(UIGrid grid, string abbrShortCode, QuestItem questItem = null)
    {
        // Series members are matched by prefix and kept in stored order, so the loop shows the
        // first unearned one and breaks; index i and the series length go to the item as its place
        // in the series.
        var achievements = LocalGameData.AchievementsData.Achievements.Where(x => x.ShortCode.StartsWith(abbrShortCode)).ToArray();

        for (int i = 0; i < achievements.Length; i++)
        {
            var achievement = achievements[i];
            if (achievement.HasEarned)
            {
                continue;
            }

            // A passed item is reused, which is how a collected fixed quest is refilled in place.
            if (questItem == null)
            {
                questItem = CreateQuestItem(grid.gameObject);
            }

            var progress = LocalGameData.AchievementsData.GetCurrentProgress(abbrShortCode);
            SetQuestItem(questItem, achievement.AchievementName, achievement.ShortCode, progress, achievement.MaxProgress, 0, achievement.Gold, achievement.Diamond, achievement.HeroExp, false, i, achievements.Length);
            break;
        }

        SetupGrid(grid);
    }

    private QuestItem CreateQuestItem(GameObject parent)
    {
        var questObject = NGUITools.AddChild(parent, _questPrefab);
        questObject.GetComponent<UIWidget>().width = _itemsWidth;
        return questObject.GetComponent<QuestItem>();
    }

    private void SetQuestItem(QuestItem questItem, string questName, string questCode, float progress, int maxProgress, int parameter, int gold, int diamond, int heroExp, bool isDailyMission, int currentSeries = 0, int totalSeries = 0)
    {
        questItem.gameObject.SetActive(true);
        // Rewards are shown after GetCalculatedBonus is applied to each amount.
        questItem.Init(questName, questCode, progress, maxProgress, parameter, LocalGameData.CurrencyData.GetCalculatedBonus(gold), LocalGameData.CurrencyData.GetCalculatedBonus(diamond), LocalGameData.CurrencyData.GetCalculatedBonus(heroExp), isDailyMission, currentSeries, totalSeries);
        questItem.onCollect = QuestCollected;
    }

    private void SetupGrid(UIGrid grid)
    {
        // Cells are sized from the item width, e.g. 600 gives floor(272.7) = 272.
        grid.cellHeight = Mathf.FloorToInt(_itemsWidth / 2.2f);
        grid.Reposition();
    }

    private void QuestCollected(QuestItem questItem)
    {
        if (questItem.IsDaily)
        {
            NGUITools.Destroy(questItem.gameObject);
            StartCoroutine(RepositionGridAndTable());
        }
        else
        {
            // Hidden first; PopulateFixedQuests shows it again with the next achievement of the
            // series whose prefix is the code before the first underscore, or leaves it hidden
            // when the series is finished.
            questItem.gameObject.SetActive(false);
            string shortCode = questItem.QuestCode.Split('_')[0];
            PopulateFixedQuests(_gridFixed, shortCode, questItem);
        }

        // Asks the table for a layout pass so the grids' new heights are applied.
        _table.repositionNow = true;
        _questAlert.CheckQuestsAlert();

        if (LocalSaveData.TutorialData.CanShowTutorialHeroUpgrade)
        {
            float currentHeroExp = LocalGameData.CurrencyData.HeroExp;
            Game.Backend.DataModels.MetaData.Currency[] requirementsPerLevel = LocalGameData.MetaData.HeroLevels;
            for (int i = 0; i < LocalGameData.HeroData.AllHeroes.Length; i++)
            {
                Game.Backend.DataModels.HeroData.PlayerHero hero = LocalGameData.HeroData.AllHeroes[i];
                int level = LocalGameData.HeroData.GetCurrentLevel(hero.HeroID);
                // A hero qualifies below level 29 when the current hero exp reaches the
                // requirement stored at its level index, e.g. 300 exp against a requirement of 250
                // gives 1.2.
                bool canLevelUp = level < 29 && currentHeroExp / requirementsPerLevel[level].HeroExp >= 1.0f;

                if (canLevelUp)
                {
                    // One upgradeable hero is enough to start the tutorial once.
                    Singleton<TutorialManager>.Instance.controller.Init(false, true);
                    break;
                }
            }
        }
    }

    private IEnumerator RepositionGridAndTable()
    {
        _gridDaily.Reposition();
        _scrollView.ResetPosition();
        // The table is repositioned a moment after the grid so it uses the grid's updated bounds.
        yield return new WaitForSeconds(0.1f);
        _table.Reposition();
    }

    public void OnShowDailyTooltip()
    {
        // Time left until the next UTC midnight, e.g. 21:30 UTC gives 2:30, shown as 02:30 in
        // colored markup below the text.
        var timeLeftToReset = TimeSpan.FromHours(24f) - DateTime.UtcNow.TimeOfDay;
        var timeLeftStr = string.Format("\n[FFC000FF]{0:00}:{1:00}[-]", timeLeftToReset.Hours, timeLeftToReset.Minutes);
        Modals.ShowTooltip(_tooltipLocalization + timeLeftStr, _dailyTitle.position);
    }

    private IEnumerator WaitTimeUpdate()
    {
        while (true)
        {
            yield return _wait;
            // Refreshes the tooltip only when it exists, is active and still shows the daily text.
            if (Singleton<Modals>.Instance.PopupTooltip != null && Singleton<Modals>.Instance.PopupTooltip.gameObject.activeSelf && Singleton<Modals>.Instance.PopupTooltip.DescriptionText.Contains(_tooltipLocalization))
            {
                OnShowDailyTooltip();
            }
        }
    }
    #endregion CALLBACKS
}
