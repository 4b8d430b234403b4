/*
 * Shows either the daily gold reward or, once that has been claimed today, a rewarded video with a
 * cooldown, and grants gold for whichever the player takes. CheckRewards picks the mode from the
 * saved dates and refreshes labels and buttons. A coroutine reruns it every five seconds so the
 * panel stays current while open.
 */
using UnityEngine;
using com.dod.standards;
using System.Collections;
using System;

public class StoreRewards : MonoBehaviour
{
	[SerializeField] private UIButton rewardButton;
	[SerializeField] private GameObject particles;
	[SerializeField] private GameObject dailyReward;
	[SerializeField] private GameObject videoAds;
	[SerializeField] private TweenScale videoScale;
	[SerializeField] private UILabel subtitleLabel;
	[SerializeField] private UILabel rewardLabel;

	IEnumerator coroutineUpdateTime;

	#region Variables

	int _reward;
	bool _isVideoAd;

	#endregion

	#region MonoBehaviour

	void OnEnable ()
	{
		CheckRewards ();
		if (coroutineUpdateTime == null) {
			coroutineUpdateTime = WaitUpdateTime ();
		}
		// Polling starts on enable only within 15 minutes of local midnight. At 23:50 there are 10
		// minutes left, so polling starts and the new day's reward appears without reopening the
		// panel.
		TimeSpan timeToMidnight = TimeSpan.FromHours (24) - DateTime.Now.TimeOfDay;
		if (timeToMidnight.TotalMinutes < 15) {
			StartCoroutine (coroutineUpdateTime);
		}
	}

	private void OnDisable ()
	{
		StopCoroutine (coroutineUpdateTime);
	}

	void Start ()
	{
		
	}

	#endregion

	IEnumerator WaitUpdateTime ()
	{
		while (true) {
			yield return new WaitForSecondsRealtime (5);
			CheckRewards ();
		}
	}

	void CheckRewards ()
	{
		// The daily reward compares local dates, while the video cooldown below is kept in UTC.
		// Each saved time must be written with its matching clock.
		if (DateTime.Now.Date > LocalSaveData.LocalData.RewardDateTime.Date) {
			subtitleLabel.text = LocalizationManager.GetKeys (LangKeys.GetDailyReward);
			_reward = LocalGameData.CurrencyData.GetCalculatedBonus (30);
			_isVideoAd = false;
			UIUtils.SetButtonChildrenStates (rewardButton, true, false);
			particles.SetActive (true);
		} else {
			subtitleLabel.text = LocalizationManager.GetKeys (LangKeys.WatchVideoPopup);
			_reward = LocalGameData.CurrencyData.GetCalculatedBonus (40);
			_isVideoAd = true;
			var videoWaitLeft = LocalSaveData.LocalData.VideoRewardTime - DateTime.UtcNow;
			UIUtils.SetButtonChildrenStates (rewardButton, videoWaitLeft.TotalSeconds <= 0, true);
			videoScale.enabled = videoWaitLeft.TotalSeconds <= 0;
			particles.SetActive (videoWaitLeft.TotalSeconds <= 0);
		}

		dailyReward.SetActive (!_isVideoAd);
		videoAds.SetActive (_isVideoAd);

		rewardLabel.text = _reward.ToString ();
	}

	public void OnClickRewards ()
	{
		// Rechecked first so the mode and amount match the current time rather than the moment the
		// panel was drawn.
		CheckRewards ();
		if (_isVideoAd) {
			AdsController.WatchRewardedVideo (GiveAdsReward);
		} else {
			SoundManager.I.PlayCoinSound (1);
			LocalSaveData.LocalData.RewardDateTime = DateTime.Now;
			LocalGameData.CurrencyData.AddGold (_reward);
			Modals.ShowWarning (null, LangKeys.VideoCongratulations);
			CheckRewards ();
		}
	}

	private void GiveAdsReward ()
	{
		AnalyticsController.I.TrackWatchVideoReward ();
		// The next video is allowed five minutes from now, UTC.
		LocalSaveData.LocalData.VideoRewardTime = DateTime.UtcNow.AddMinutes (5);
		LocalGameData.CurrencyData.AddGold (_reward);
		Modals.ShowWarning (null, LangKeys.VideoCongratulations);
		CheckRewards ();
		// Checks again while the panel stays open, so the video comes back after its cooldown.
		StopCoroutine (coroutineUpdateTime);
		StartCoroutine (coroutineUpdateTime);
	}
}
