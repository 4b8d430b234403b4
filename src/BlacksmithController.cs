/*
 * Drives the five forges of the blacksmith screen. Start binds the five smith tab buttons to
 * OnClickedSmith, then InitForges asks the view for one ForgeObj per forge, hooks its unlock,
 * completion, forge, sell, collect and finish callbacks to this class and to the booster, sell and
 * collect controllers, and sets its locked state. After one frame it selects forge 0 and starts a
 * loop that redraws forge status every 30 seconds. UpdateForgeInfos turns forge data into FORGING
 * or COMPLETED states, timers and animations, and UnlockForge sends the unlock event and applies
 * the blacksmith and balance data that comes back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using com.zaltelio.standards;
using Game.Backend.DataModels;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Requests;

public class BlacksmithController : BlacksmithElement {

	/// <summary>
	/// Tab buttons, one per forge; Start and OnClickedSmith index entries 0 to 4, so at least five
	/// are needed, and child 0 of each is toggled as the selection marker.
	/// </summary>
	[SerializeField] private UIButton[] smithBtns;

    // references
    public UIButton[] SmithButtons { get { return smithBtns; } }

    /// <summary>
    /// Index of the selected forge, set only by OnClickedSmith; UnlockForge with no argument and
    /// the booster and collect controllers send it as forgeIndex.
    /// </summary>
    public int CurForge { get; private set; }

    /// <summary>
    /// Handle of the running WaitUpdateInfos coroutine, kept so OnDisable can stop it; null until
    /// InitForges has waited its frame.
    /// </summary>
    private IEnumerator updateInfos;

    /// <summary>
    /// ForgeObjs in forge order, so entry i is forge i; UpdateForgeInfos and OnClickedSmith read
    /// entries 0 to 4, so InitForges must have filled it first.
    /// </summary>
    private List<ForgeObj> _forgeObjList = new List<ForgeObj>();
    public List<ForgeObj> ForgeObjList { get { return _forgeObjList; } }

	#region PUBLIC METHODS

    /// <summary>
    /// Stops the refresh loop when the object is disabled; nothing here restarts it on enable,
    /// since only InitForges starts it.
    /// </summary>
    private void OnDisable() {
        if (updateInfos != null)
            StopCoroutine(updateInfos);
    }

	void Start () {
        for (int i = 0; i < 5; i++) {
            // Each delegate carries its own index in parameter 0, so clicking button 2 calls
            // OnClickedSmith(2).
            EventDelegate smithClick = new EventDelegate(this, "OnClickedSmith");
            smithClick.parameters[0].value = i;
            EventDelegate.Set(smithBtns[i].onClick, smithClick);
        }

        StartCoroutine(InitForges());
	}

    private IEnumerator InitForges() {
        for (int i = 0; i < 5; i++) {
            // Callbacks are wired before the blocked check, because that check may unlock forge 3
            // or 4 and set its status right away.
            ForgeObj forge = manager.view.CreateForge(i);
            forge.ForgeNumber = i;
            forge.onClickUnlock = OnClickedUnlock;
            forge.onForgeCompleted = OnForgeCompleted;
            forge.onClickForge = manager.cardBoosterVC.OnOpenBoosterPanel;
            forge.onClickSell = manager.cardSellVC.OpenSell;
            forge.onClickCollect = manager.cardCollectVC.OnCollectBoosters;
            forge.onClickFinish = manager.cardCollectVC.OnClickedFinish;
            _forgeObjList.Add(forge);

            CheckForgeBlockedStatus(i, forge);
        }
            
        // Update forge things after forge
        // have been already initialized
        yield return new WaitForEndOfFrame();

        // Selecting forge 0 shows its object and hides the other four.
        OnClickedSmith(0);

        // The first loop pass runs at once, before the first 30-second wait.
        updateInfos = WaitUpdateInfos();
        StartCoroutine(updateInfos);
    }

    /// <summary>
    /// Sets a locked forge to BLOCKED or hides the lock of an unlocked one, then auto-unlocks forge
    /// 3 once the ranking reaches 20 and forge 4 once it reaches 40, with a congratulation warning;
    /// forges 0 to 2 are not unlocked here.
    /// </summary>
    private void CheckForgeBlockedStatus(int _forgeIndex, ForgeObj _forge) {
        // If it is not unlocked set status to blocked
        if (!LocalGameData.BlacksmithData.ForgeList[_forgeIndex].IsUnlocked) {
            // set forge block status
            _forge.CurrentForgeStatus = ForgeObj.ForgeStatus.BLOCKED;
        }
        // else hide the lock
        else {
            manager.view.SmithLocks[_forgeIndex].SetActive(false);
        }

        if (_forgeIndex == 3 && !LocalGameData.BlacksmithData.ForgeList[_forgeIndex].IsUnlocked && LocalGameData.RankingData.Ranking >= 20) {
            Modals.ShowWarning(null, LangKeys.ForgeUnlockCongratulations, LangKeys.Ok);
            // Passing the index skips CurForge and the unlock animation, which UnlockForge uses
            // only when called without an index.
            UnlockForge(_forgeIndex);
        }
        else if (_forgeIndex == 4 && !LocalGameData.BlacksmithData.ForgeList[_forgeIndex].IsUnlocked && LocalGameData.RankingData.Ranking >= 40) {
            Modals.ShowWarning(null, LangKeys.ForgeUnlockCongratulations, LangKeys.Ok);
            UnlockForge(_forgeIndex);
        }
    }

    /// <summary>
    /// Called by a ForgeObj when its forging ends; reloads blacksmith data and then redraws through
    /// UpdateForgeInfos.
    /// </summary>
    private void OnForgeCompleted () {
        LocalGameData.BlacksmithData.Refresh(UpdateForgeInfos);
    }

    /// <summary>
    /// Counts passes of WaitUpdateInfos to choose between a local redraw and a data refresh.
    /// </summary>
    int _refreshCount;

    /// <summary>
    /// Alternates every 30 real-time seconds: pass 1 sees count 1 and only redraws; pass 2 sees
    /// count 2, resets it to 0 and calls Refresh with UpdateForgeInfos as the callback, so data is
    /// reloaded once a minute. Realtime waits keep running while timeScale is 0.
    /// </summary>
    private IEnumerator WaitUpdateInfos () {
        while (true) {
            _refreshCount++;

            if (_refreshCount < 2) {
                UpdateForgeInfos();
            }
            else {
                _refreshCount = 0;

                LocalGameData.BlacksmithData.Refresh(UpdateForgeInfos);
            }
            yield return new WaitForSecondsRealtime(30);
        }
    }

    // Updates the forge labels, buttons states, animations state, etc
    public void UpdateForgeInfos() {
        // While the tutorial is set up, the manager model's forge list is read instead of the
        // saved blacksmith data, and the end time is purchase time plus 4 hours instead of
        // FinishJobTime.
        var data = Singleton<Modals>.Instance.HasInitTutorial ? manager.model.ForgeList : LocalGameData.BlacksmithData.ForgeList;

        for (int i = 0; i < 5; i++) {

            ForgeObj forge = _forgeObjList[i];

            // null checking for tutorial stuff
            if (forge == null || data[i] == null)
                continue;

            // if it is not unlocked or no booster type just skip it
            if (!data[i].IsUnlocked || data[i].BoosterType == -1)
                continue;

            // if the forge can't be collected and its duration has not passed yet
            if (data[i].CanCollect == false && DateTime.UtcNow <= data[i].PurchaseTime.Add(data[i].BoosterDuration)) {
                // update forge status to forging
                if (forge.CurrentForgeStatus != ForgeObj.ForgeStatus.FORGING) {

                    // Runs once per switch into FORGING: binds the forge's time label, starts its
                    // countdown to the end time and shows the forge animation and label.
                    DateTime endTime = Singleton<Modals>.Instance.HasInitTutorial
                        ? data[i].PurchaseTime.AddHours(4) : data[i].FinishJobTime;

                    forge.CurrentForgeStatus = ForgeObj.ForgeStatus.FORGING;
                    forge.SmithTimeLabel = manager.view.SmithTimeLabels[i];
                    forge.BeginUpdateTime(endTime);
                    manager.view.ForgeAnims[i].SetActive(true);
                    manager.view.SmithTimeLabels[i].gameObject.SetActive(true);
                }

                // update remaining time for forging a booster
                if (forge.CurrentForgeStatus == ForgeObj.ForgeStatus.FORGING) {
                    // Written only while the label is shown; it is shown on entering FORGING and
                    // hidden on completion or collect.
                    if (manager.view.SmithTimeLabels[i].gameObject.activeSelf) {
                        DateTime endTime = Singleton<Modals>.Instance.HasInitTutorial
                            ? data[i].PurchaseTime.AddHours(4) : data[i].FinishJobTime;
                        var timeLeft = endTime - DateTime.UtcNow;
                        // Whole hours, days included: 26h 5m left shows "26:05".
                        manager.view.SmithTimeLabels[i].text = string.Format("{0:00}:{1:00}", (int)timeLeft.TotalHours, timeLeft.Minutes);
                    }
                }
            }
            else {
                // Reached when the forge can be collected or its booster duration since purchase
                // has passed; it switches to COMPLETED once, turning the alert on and hiding the
                // animation and timer.
                if (forge.CurrentForgeStatus != ForgeObj.ForgeStatus.COMPLETED) {
                    {
                        forge.CurrentForgeStatus = ForgeObj.ForgeStatus.COMPLETED;
                        manager.view.SmithAlerts[i].SetActive(true);
                        manager.view.ForgeAnims[i].SetActive(false);
                        manager.view.SmithTimeLabels[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

	#endregion

	#region COMMON METHODS

	/// <summary>
	/// Makes smithIndex the current forge: its tab marker and ForgeObj are shown and the other four
	/// hidden; an index outside 0 to 4 hides all five and leaves CurForge as it was.
	/// </summary>
	private void OnClickedSmith (int smithIndex) {
        for(int i = 0; i < 5; ++i) {
			if(smithIndex == i) {
                CurForge = i;
                smithBtns[i].transform.GetChild(0).gameObject.SetActive(true);
                _forgeObjList[i].gameObject.SetActive(true);
			}
			else {
                smithBtns[i].transform.GetChild(0).gameObject.SetActive(false);
				_forgeObjList[i].gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Only forges 1 and 2 ask for payment, forge 1 in gold and forge 2 in diamonds; other indexes
    /// do nothing. Confirming unlocks CurForge, not _forgeIndex.
    /// </summary>
    private void OnClickedUnlock(int _forgeIndex, int _cost) {
        // asking if it is ok to spend the money in a blocked forge
        if (_forgeIndex == 1) {
            Modals.ShowPaymentConfirmation(_cost, Currency.Gold, ConfirmUnlockForge, LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
        }
        else if(_forgeIndex == 2) {
            Modals.ShowPaymentConfirmation(_cost, Currency.Diamond, ConfirmUnlockForge, LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
        }
    }

    private void ConfirmUnlockForge () {
        // Continue with the unlock flow
        UnlockForge();
    }

    /// <summary>
    /// -1 means the current forge, which also plays the unlock animation at its tab button. On
    /// success the reply replaces local blacksmith and balance data before the forge is set IDLE;
    /// on error only a warning is shown.
    /// </summary>
    private void UnlockForge (int _forgeIndex = -1) {
        if (_forgeIndex == -1) {
            _forgeIndex = CurForge;
            StartCoroutine(manager.view.UnlockAnim(smithBtns[_forgeIndex].transform.position));
        }

        // Unlock event is sent with the pending forge
        new LogEventRequest().SetEventKey("UNLOCK_FORGE").SetEventAttribute("forgeIndex", _forgeIndex).Send((response) => {
            if (!response.HasErrors) {
                // update data
                LocalGameData.BlacksmithData.FromGSData("blacksmith", response.ScriptData);
                LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);

                // here we can set the forge directly to idle
                _forgeObjList[_forgeIndex].CurrentForgeStatus = ForgeObj.ForgeStatus.IDLE;

                // disable lock automatically if recieving a correct response
                manager.view.SmithLocks[_forgeIndex].SetActive(false);

                Singleton<AnalyticsController>.Instance.TrackUnlockForge(_forgeIndex);
            }
            else {
                Debug.Log("NO UNLOCK!!!");
                Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
            }
        });
    }

	/// <summary>
	/// Back closes the innermost open panel first: sell, then booster details, then the booster
	/// panel; with none open it loads the main screen. It does nothing while the collect panel is
	/// open.
	/// </summary>
	public void OnClickedExit() {
        // dont allow back while collecting
        if (manager.cardCollectVC.IsCollectOpen)
            return;

        if (manager.cardSellVC.IsSellOpen) {
            manager.cardSellVC.CloseSell();
        } else if (manager.cardBoosterVC.IsBoosterDetailsOpen) {
            manager.cardBoosterVC.OnCloseBoosterDetails();
        } 
        else if (manager.cardBoosterVC.IsBoosterOpen) {
            manager.cardBoosterVC.OpenCloseBoosterPanel(false);
        } 
        else {
			SceneLoader.Load("MainScreen");
		}
	}

	#endregion
}
