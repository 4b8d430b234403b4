/*
 * Shows one quest row and handles collecting its reward. Init stores the rewards and draws the
 * description, progress, reward labels, daily or regular styling and series stars. OnEnable
 * redraws the localized description after the first Init. Clicking a completed item sends a
 * GameSparks COLLECT_QUEST event. On success it refreshes local currency and general data, shows
 * reward feedback, plays a particle for three seconds and then calls onCollect.
 */
using System;
using System.Collections;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public class QuestItem : MonoBehaviour
{
    /// <summary>
    /// Called with this item only after a successful collect and its three-second particle.
    /// </summary>
    public Action<QuestItem> onCollect;
    public String QuestCode { get; private set; }
    public Boolean IsDaily { get; private set; }
    [SerializeField] private GameObject questParticle;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel expRewardLabel;
    [SerializeField] private UILabel coinRewardLabel;
    [SerializeField] private UILabel diamondRewardLabel;
    [SerializeField] private UILabel progressLabel;
    [SerializeField] private UISprite progressBar;
    [SerializeField] private UISprite pamphletSprite;
    [SerializeField] private UISprite borderSprite;
    [SerializeField] private UISprite[] stars;
    [SerializeField] private UISprite glowSprite;
    [SerializeField] private UILabel doneLabel;
    [SerializeField] private UIButtonScale buttonScale;
    [SerializeField] private TweenScale tweenScale;
    [SerializeField] private Color[] missionsColor;
    [SerializeField] private String[] pamphletSpriteNames;
    [SerializeField] private String[] starSpriteNames;
    private Boolean _hasInit;
    private Boolean _canCollect;
    private Int32 _gold, _diamond, _heroExp, _parameter;
    private String _questName;

    /// <summary>
    /// Faction quests use _parameter as an index into this array, so the order must match the
    /// faction numbering those quests use.
    /// </summary>
    private String[] factionKeys =
    {
        "FactionYellow",
        "FactionRed",
        "FactionGreen",
        "FactionPurple",
        "FactionBlue",
        "FactionNeutral"
    };

    private void OnEnable()
    {
        // The _hasInit check is needed because _questName stays null until Init runs.
        if (_hasInit)
            SetDescriptionName();
    }

    /// <summary>
    /// Hero quests add a hero name key built from _parameter; for example, useHero3 with parameter
    /// 7 adds "char7_name". Faction quests add factionKeys[_parameter].
    /// </summary>
    private void SetDescriptionName()
    {
        if (_questName.Equals("useHero3") || _questName.Equals("useHero5"))
        {
            descriptionLabel.text = Localization.Get(_questName) + " " + Localization.Get("char" + _parameter + "_name");
        }
        else if (_questName.Equals("battle3faction") || _questName.Equals("battle5faction"))
        {
            descriptionLabel.text = Localization.Get(_questName) + " " + Localization.Get(factionKeys[_parameter]);
        }
        else
        {
            descriptionLabel.text = Localization.Get(_questName);
        }
    }

    public void Init(String questName, String questCode, Single currentProgress, Int32 maxProgress, Int32 parameter,
        Int32 gold, Int32 diamond, Int32 heroExp, Boolean isDailyMission, Int32 currentSeries, Int32 totalSeries)
    {
        _hasInit = true;
        _questName = questName;
        _parameter = parameter;
        QuestCode = questCode;
        IsDaily = isDailyMission;
        _gold = gold;
        _diamond = diamond;
        _heroExp = heroExp;
        SetDescriptionName();
        // currentProgress is a Single, so this is float division. For 3 of 5 the fill is 0.6: not
        // collectable, label "3/5". For 7 of 5 the fill is 1.4: collectable, with the bar clamped
        // to 1.
        var currentFill = currentProgress / maxProgress;
        _canCollect = currentFill >= 1.0f;
        progressLabel.text = currentProgress + "/" + maxProgress;
        progressBar.fillAmount = Mathf.Clamp(currentFill, 0f, 1f);
        doneLabel.gameObject.SetActive(_canCollect);
        buttonScale.enabled = _canCollect;
        tweenScale.enabled = _canCollect;
        // A reward of zero or less shows "-" instead of a number.
        coinRewardLabel.text = gold > 0 ? gold.ToString() : "-";
        diamondRewardLabel.text = diamond > 0 ? diamond.ToString() : "-";
        expRewardLabel.text = heroExp > 0 ? heroExp.ToString() : "-";
        // Index 0 of pamphletSpriteNames and missionsColor is for daily missions, index 1 for the
        // rest.
        pamphletSprite.spriteName = isDailyMission ? pamphletSpriteNames[0] : pamphletSpriteNames[1];
        borderSprite.color = isDailyMission ? missionsColor[0] : missionsColor[1];

        // With currentSeries 1, totalSeries 3 and five stars, stars 0 and 1 get the filled sprite
        // and stars 3 and 4 are hidden. Stars not matched keep their existing sprite.
        for (Int32 i = 0; i < stars.Length; i++)
        {
            if (i <= currentSeries)
                stars[i].spriteName = starSpriteNames[0];
            if (i >= totalSeries)
                stars[i].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Items that are not complete ignore clicks. On error the loading popup closes, the response
    /// is logged and a warning is shown, so the quest can be collected again.
    /// </summary>
    public void OnClickedQuestItem()
    {
        if (!_canCollect)
            return;

        Modals.ShowLoadingPopup();
        new LogEventRequest()
            .SetEventKey("COLLECT_QUEST")
            .SetEventAttribute("questCode", QuestCode)
            .SetEventAttribute("isDaily", IsDaily.ToString().ToLower())
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Modals.CloseLoading();
                    // Local currency and general data are refreshed before the feedback so the
                    // displayed balances include the reward.
                    LocalGameData.CurrencyData.Refresh();
                    LocalGameData.GeneralData.Refresh();

                    // Each reward above zero plays its own feedback, starting from its label's
                    // position.
                    if (_gold > 0)
                        Modals.ShowCurrenciesFeedback(_gold, coinRewardLabel.transform.position, Currency.Gold);
                    if (_diamond > 0)
                        Modals.ShowCurrenciesFeedback(_diamond, diamondRewardLabel.transform.position,
                            Currency.Diamond);
                    if (_heroExp > 0)
                        Modals.ShowCurrenciesFeedback(_heroExp, expRewardLabel.transform.position,
                            Currency.HeroExp);
                    StartCoroutine(WaitFeedback());
                }
                else
                {
                    Debug.Log(response.JSONString);
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });
    }

    /// <summary>
    /// The particle is added as a child of this item and destroyed after three seconds. Only then
    /// is onCollect invoked.
    /// </summary>
    private IEnumerator WaitFeedback()
    {
        GameObject particle = NGUITools.AddChild(gameObject, questParticle);
        yield return new WaitForSeconds(3f);
        Destroy(particle);
        
        
        if (onCollect != null)
            onCollect(this);
    }
}
