/*
 * Drives one forge slot's UI, showing the idle, forging, completed or blocked layout through the
 * CurrentForgeStatus setter, which reruns CheckForgeStatus. Button clicks only forward to the
 * public Action fields, which the owner assigns. Finish passes the current diamond cost, and
 * Unlock passes the forge number and its unlock cost. BeginUpdateTime turns a UTC finish time into
 * seconds left and runs a countdown coroutine. Each second it updates the time labels and the rush
 * price, and when the countdown ends it invokes onForgeCompleted. ForgeNumber indexes the saved
 * forge list and the smiths array, and SmithTimeLabel must be set before a countdown runs.
 */
using System;
using Backend;
using Engine.Experiment;
using Engine.Lib;
using Game.Utils;
using UnityEngine;

using Random = UnityEngine.Random;

public class ForgeObj : MonoBehaviour {

    /// <summary>
    /// Each callback is invoked directly, so it must be assigned before its button can be clicked.
    /// </summary>
    public Action onClickForge, onClickSell;
    public Action<int> onClickFinish;
    public Action onClickCollect;
    public Action<int,int> onClickUnlock;
    public Action onForgeCompleted;

    [SerializeField] UILabel forgeName;
    [SerializeField] UIButton btnUpgrade;

    /// <summary>
    /// Indexed by booster type in CheckForgeStatus, so every booster type value must be below the
    /// array length.
    /// </summary>
    [SerializeField] string[] boosterSpriteNames = new[] {"fogo do booster 1", "fogo do booster 2", "fogo do booster 3", "fogo do booster 4"};

    [Header("Forge components")] [SerializeField]
    GameObject forgeContainer;

    [SerializeField] UIButton btnForge;
    [SerializeField] UISprite[] forgeActiveSprites;

    [Header("Forging components")] [SerializeField]
    UIButton btnFinishNow;

    [SerializeField] UILabel timeLabel;

    [SerializeField] UILabel diamondsLabel;

    ForgeObj.ForgeStatus _forgeStatus;
    /// <summary>
    /// Assigning a status immediately rebuilds the layout for it.
    /// </summary>
    public ForgeObj.ForgeStatus CurrentForgeStatus {
        get {
            return _forgeStatus;
        }
        set {
            _forgeStatus = value;
            CheckForgeStatus();
        }
    }

    public UIButton ForgeButton {
        get { return btnForge; }
    }

    public UIButton UpgradeButton {
        get { return btnUpgrade; }
    }

    public UIButton FinishNowButton {
        get { return btnFinishNow; }
    }

    public UILabel ForgeName {
        get { return forgeName; }
    }

    /// <summary>
    /// Assigned from outside, since the smith labels live on BlacksmithView. UpdateTime writes
    /// hours and minutes to it on every tick while forging.
    /// </summary>
    public UILabel SmithTimeLabel { get; set; }

    [SerializeField] ParticleSystem diamondParticles;

    /// <summary>
    /// Indexed by booster type to tint the diamond particles while forging.
    /// </summary>
    [SerializeField] Color[] boosterColors;

    [Header("Collect components")] [SerializeField]
    GameObject collectContainer;

    [SerializeField] GameObject[] cardPacks;

    [SerializeField] UIButton btnCollect;

    [Header("Unblock components")] [SerializeField]
    UIButton forgeUnblockButton;

    [SerializeField] GameObject[] smiths;

    [SerializeField] UILabel unblockLabel;

    [SerializeField] UILabel goldLabel;

    [SerializeField] UILabel diamondLabel;

    [SerializeField] UILabel rankLabel;

    public int ForgeNumber { get; set; }

    /// <summary>
    /// The enumerator is kept across stops. Starting it again resumes the same loop, which reads
    /// totalSeconds fresh on each pass.
    /// </summary>
    System.Collections.IEnumerator coroutineUpdateTime;

    /// <summary>
    /// The cost never shows below 1: a computed 0 or a negative value is stored and displayed as 1.
    /// </summary>
    public int DiamondsCost {
        get { return diamondsCost; }
        set {
            diamondsCost = value;
            if (diamondsCost <= 0) {
                diamondsCost = 1;
            }

            diamondsLabel.text = diamondsCost.ToString();
        }
    }

    DateTime finishTime;
    int unlockCost;
    int diamondsCost;

    int totalSeconds;

    /// <summary>
    /// Resumes the countdown after re-enabling. The enumerator is created once per loop, so a restarted
    /// countdown continues the same loop instead of starting a new one.
    /// </summary>
    void OnEnable() {
        if (_forgeStatus == ForgeObj.ForgeStatus.FORGING) {
            BeginUpdateTime(finishTime);
        }
        if (coroutineUpdateTime == null) {
            coroutineUpdateTime = WaitUpdateTime();
        }
    }

    void OnDisable() {
        StopCoroutine(coroutineUpdateTime);
    }

    /// <summary>
    /// During the tutorial, the forge button is enabled only on first play and the upgrade button
    /// only after it. CheckForgeStatus then builds the starting layout.
    /// </summary>
    void Start() {
        EventDelegate.Set(btnForge.onClick, OnClickedForge);
        EventDelegate.Set(btnUpgrade.onClick, OnClickedUpgrade);
        EventDelegate.Set(btnFinishNow.onClick, OnClickedFinish);
        EventDelegate.Set(btnCollect.onClick, OnClickedCollect);
        EventDelegate.Set(forgeUnblockButton.onClick, OnClickedUnlock);
        
        if (Modals.Instance.HasInitTutorial) {
            var isFirstPlay = LocalGameData.GeneralData.FirstPlay;
            UIUtils.SetButtonChildrenStates(btnForge, isFirstPlay, false);
            UIUtils.SetButtonChildrenStates(btnUpgrade, !isFirstPlay, false);
        }

        CheckForgeStatus();
    }

    /// <summary>
    /// Seconds are truncated, so a finish 90.7 s ahead gives 90. If the object is inactive,
    /// OnEnable starts the countdown later.
    /// </summary>
    public void BeginUpdateTime(DateTime _finishTime) {
        finishTime = _finishTime;
        totalSeconds = (int) (finishTime - DateTime.UtcNow).TotalSeconds;

        if (gameObject.activeSelf) {
            StartCoroutine(coroutineUpdateTime);
        }
    }

    /// <summary>
    /// Runs totalSeconds + 1 ticks. From 2 it shows 2, 1 and 0 and completes about 3 s later, while
    /// a negative start completes at once without updating the labels.
    /// </summary>
    System.Collections.IEnumerator WaitUpdateTime() {
        while (totalSeconds >= 0) {
            UpdateTime();
            yield return new WaitForSecondsRealtime(1);
            totalSeconds--;
        }
        
        // A finished loop cannot run again: the next job counts down on a new one.
        coroutineUpdateTime = WaitUpdateTime();
        // onForgeCompleted must be assigned before a countdown reaches zero.
        onForgeCompleted.Invoke();
		yield break;
    }

    /// <summary>
    /// Hours use TotalHours, so long jobs go past 24. For example, 90061 s shows 25:01:01 on the
    /// forge and 25:01 on the smith label. The rush price is floor(hours × ForgeRushPricePerHour):
    /// 1.5 h at 10 per hour costs 15, and anything that floors to 0 becomes 1.
    /// </summary>
    void UpdateTime() {
        if (_forgeStatus == ForgeObj.ForgeStatus.FORGING) {
            var time = TimeSpan.FromSeconds(totalSeconds);
            timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}",
                (int) time.TotalHours, time.Minutes, time.Seconds);
            SmithTimeLabel.text = string.Format("{0:00}:{1:00}", (int) time.TotalHours, time.Minutes);
            DiamondsCost = Mathf.FloorToInt((float) time.TotalHours *
                                           LocalGameData.MetaData.ForgeRushPricePerHour);
        }
        else {
            // Any status other than FORGING stops every coroutine on this component. The countdown
            // then ends without invoking onForgeCompleted.
            StopAllCoroutines();
        }
    }

    void OnClickedForge() {
        onClickForge();
    }

    void OnClickedUpgrade() {
        onClickSell();
    }

    void OnClickedFinish() {
        onClickFinish(diamondsCost);
    }

    void OnClickedCollect() {
        onClickCollect();
    }

    void OnClickedUnlock() {
        onClickUnlock(ForgeNumber, unlockCost);
    }

    void CheckForgeStatus() {
        // On first play the booster type is always Uncommon. Otherwise it comes from the saved
        // forge at ForgeNumber.
        var boosterType = LocalGameData.GeneralData.FirstPlay
            ? (int) BoosterGrade.Uncommon
            : LocalGameData.BlacksmithData.ForgeList[ForgeNumber].BoosterType;

        // Idle and forging share the forge container; only the buttons, sprites and labels differ.
        if (_forgeStatus == ForgeObj.ForgeStatus.IDLE || _forgeStatus == ForgeObj.ForgeStatus.FORGING) {
            ActivateForgeState(forgeContainer);
            diamondParticles.gameObject.SetActive(_forgeStatus == ForgeObj.ForgeStatus.FORGING);

            // In the tutorial after first play, the forge button stays disabled whatever the
            // status.
            if (Modals.Instance.HasInitTutorial && !LocalGameData.GeneralData.FirstPlay) {
                UIUtils.SetButtonChildrenStates(btnForge, false, false);
            }
            else {
                UIUtils.SetButtonChildrenStates(btnForge, _forgeStatus == ForgeObj.ForgeStatus.IDLE, false);
            }

            UIUtils.SetButtonChildrenStates(btnFinishNow, _forgeStatus == ForgeObj.ForgeStatus.FORGING, false);

            foreach (var sprite in forgeActiveSprites) {
                sprite.gameObject.SetActive(_forgeStatus == ForgeObj.ForgeStatus.FORGING);
                if (sprite.gameObject.activeSelf) {
                    sprite.spriteName = boosterSpriteNames[boosterType];
                    // Each glow sprite fades toward alpha 0.5 over one second and back, repeating.
                    TweenAlpha.Begin(sprite.gameObject, 1, .5f, 0f).style = UITweener.Style.PingPong;
                }
            }

            if (_forgeStatus == ForgeObj.ForgeStatus.IDLE) {
                // No time or rush price applies to an idle forge, so both labels show a dash.
                timeLabel.text = "-";
                diamondsLabel.text = "-";
            }
            else {
                var diamondParticlesMain = diamondParticles.main;
                diamondParticlesMain.startColor = new ParticleSystem.MinMaxGradient(boosterColors[boosterType]);
            }
        }
        else if (_forgeStatus == ForgeObj.ForgeStatus.COMPLETED) {
            ActivateForgeState(collectContainer);
            // Booster types up to Uncommon show the first pack and higher types show the second.
            var showReward1 = boosterType <= (int) BoosterGrade.Uncommon;
            cardPacks[0].SetActive(showReward1);
            cardPacks[1].SetActive(!showReward1);

            var rewardPackObj = showReward1 ? cardPacks[0] : cardPacks[1];

            // The shown pack bobs 20 units upward and back over 2 s with easing, while the collect
            // button pulses in a loop.
            var rewardPackpos = rewardPackObj.transform.localPosition;
            rewardPackpos.y += 20;

            var tween = TweenPosition.Begin(rewardPackObj, 2f, rewardPackpos, false);
            tween.style = UITweener.Style.PingPong;
            tween.method = UITweener.Method.EaseInOut;

            iTween.PunchScale(btnCollect.gameObject,
                iTween.Hash("amount", new Vector3(.05f, .05f), "time", 1f, "looptype",
                    iTween.LoopType.loop));
        }
        else if (_forgeStatus == ForgeObj.ForgeStatus.BLOCKED) {
            ActivateForgeState(forgeUnblockButton.gameObject);

            smiths[ForgeNumber].SetActive(true);

            unblockLabel.text = LocalizationManager.GetKeys(LangKeys.Unlock) + " " +
                                LocalizationManager.GetKeys(LangKeys.Forge) + " " + (ForgeNumber + 1);

            // Forge index 1, labelled as forge 2, costs 1000 in gold, and index 2 costs 500 in
            // diamonds. Other indexes show a rank label instead: index 3 shows 20 and any other
            // shows 40.
            if (ForgeNumber == 1) {
                unlockCost = 1000;

                goldLabel.text = unlockCost.ToString();

                goldLabel.transform.parent.gameObject.SetActive(true);
            }
            else if (ForgeNumber == 2) {
                unlockCost = 500;

                diamondLabel.text = unlockCost.ToString();

                diamondLabel.transform.parent.gameObject.SetActive(true);
            }
            else {
                rankLabel.text = (ForgeNumber == 3
                    ? LocalizationManager.GetKeys(LangKeys.AtRank) + " 20"
                    : LocalizationManager.GetKeys(LangKeys.AtRank) + " 40");
                rankLabel.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Exactly one of the three layouts is active after this call.
    /// </summary>
    void ActivateForgeState(GameObject target) {
        forgeContainer.SetActive(target == forgeContainer);
        collectContainer.SetActive(target == collectContainer);
        forgeUnblockButton.gameObject.SetActive(target == forgeUnblockButton.gameObject);
    }

    public enum ForgeStatus {
        IDLE,
        FORGING,
        COMPLETED,
        BLOCKED  
    }
}
