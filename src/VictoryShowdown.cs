/*
 * Runs the end-of-match screen. For online matches StartVictory and StartDefeat pay gold at once
 * and animate coins from a chest to a counter, while single-player event matches show the event
 * score; StartDraw only shows its panel. A rewarded ad then repays the gold or doubles the shown
 * score, and CloseMatch fires onGameClosed and leaves through the event battle or the matchmaker.
 * coins, goldReward and isEventBattle carry state between these steps.
 */
using System;
using System.Collections;
using UnityEngine;
using com.zaltelio.standards;

public class VictoryShowdown : MonoBehaviour
{
	public Action onGameClosed;
	public SimpleMatchMaker matchmaking;
    
    [SerializeField] private HalloweenBattle halloweenBattle;
	public GameObject victory, defeat, draw, opponentLeftWarning, prematch, duelLabel, timeoutLabel;
	[SerializeField] UISprite spriteChest;
	[SerializeField] Transform[] winCoins, defeatCoins, coinsTarget;
	[SerializeField] UILabel[] labelsCoin;
	
	[SerializeField] GameObject[] adButtons;

    [SerializeField] GameObject scorePanel;
    [SerializeField] UILabel scoreLabel;

    /// <summary>
    /// Set to winCoins or defeatCoins by the result method; CoinsAnim indexes entries 0 to 9, so
    /// each array needs at least ten.
    /// </summary>
    private Transform[] coins;
	/// <summary>
	/// Kept after the payout so WatchedVideo can pay the same amount again.
	/// </summary>
	private int goldReward;
    /// <summary>
    /// Set only through ShowEventScore; picks the event path in WatchedVideo and CloseMatch.
    /// </summary>
    private bool isEventBattle;

    public void StartDraw()
	{	
		draw.SetActive(true);
		
		if(opponentLeftWarning.activeInHierarchy)		//somehow for this victory theres still the "opponent left" msg sometimes
			opponentLeftWarning.SetActive(false);

		// Reported only on the master client and never on the first play.
		if (PhotonNetwork.isMasterClient && !LocalGameData.GeneralData.FirstPlay)
			Singleton<AnalyticsController>.Instance.TrackMatchResult(MatchResult.Draw);
	}
    
    public void StartVictory(bool isSinglePlayerMatch)
	{
        if (isSinglePlayerMatch)
        {
            ShowEventScore(true);
        }
        else
        {
            victory.SetActive(true);
            // Victory uses base 20 and defeat base 10; the gold is added before the animation
            // starts.
            goldReward = LocalGameData.CurrencyData.GetCalculatedBonus(20);
            coins = winCoins;
            LocalGameData.CurrencyData.AddGold(goldReward);

            StartCoroutine(CoinsAnim(goldReward, coinsTarget[0]));
        }
		
		StartCoroutine(AdButtonsAnimation());
		
		Singleton<SoundManager>.Instance.PlayVictoryMusic();
		
		if(opponentLeftWarning.activeInHierarchy)		//somehow for this victory theres still the "opponent left" msg sometimes
			opponentLeftWarning.SetActive(false);

		// Achievements, leaderboard and analytics are skipped on the first play; the win
		// achievements unlock at 10 and 50 matches won.
		if (LocalGameData.GeneralData.FirstPlay == false) {
			GamePlatform.UnlockAchievement ("CgkIp9DwjuAfEAIQCg");

			if (LocalGameData.RankingData.MatchesWon >= 10) {
				GamePlatform.UnlockAchievement ("CgkIp9DwjuAfEAIQCw");
			}

			if (LocalGameData.RankingData.MatchesWon >= 50) {
				GamePlatform.UnlockAchievement ("CgkIp9DwjuAfEAIQDA");
			}

			GamePlatform.SubmitScore ("CgkIp9DwjuAfEAIQDw",LocalGameData.RankingData.MatchesWon);
			Singleton<AnalyticsController>.Instance.TrackMatchResult (MatchResult.Victory);
		}
	}

	public void OpponentLeft()
	{
		opponentLeftWarning.SetActive(true);

		if(prematch.activeInHierarchy)
			prematch.SetActive(false);
	}
	
	public void StartDefeat(bool isSinglePlayerMatch)
	{
        if(isSinglePlayerMatch)
        {
            ShowEventScore(true);
        }
        else
        {
            defeat.SetActive(true);
            goldReward = LocalGameData.CurrencyData.GetCalculatedBonus(10);
            coins = defeatCoins;
            LocalGameData.CurrencyData.AddGold(goldReward);

            StartCoroutine(CoinsAnim(goldReward, coinsTarget[1]));
        }
		
		StartCoroutine(AdButtonsAnimation());
		
		Singleton<SoundManager>.Instance.PlayDefeatMusic();
		
		
		if(opponentLeftWarning.activeInHierarchy)		//somehow for this victory theres still the "opponent left" msg sometimes
			opponentLeftWarning.SetActive(false);

		if (LocalGameData.GeneralData.FirstPlay == false) {
			Singleton<AnalyticsController>.Instance.TrackMatchResult (MatchResult.Defeat);
		}
	}

    /// <summary>
    /// Both callers pass true, so reaching here marks an event battle.
    /// </summary>
    private void ShowEventScore(bool isSinglePlayerMatch)
    {
        isEventBattle = isSinglePlayerMatch;
        scorePanel.SetActive(true);
        scoreLabel.text = halloweenBattle.Score.ToString();
    }

    public void CloseMatch()
	{	
		if(onGameClosed != null){
			onGameClosed.Invoke();
		}
			
		if(matchmaking != null)
		{
            if (isEventBattle)
                halloweenBattle.LeaveHalloweenBattle();
            else
                matchmaking.ReturnToMatchmaking();
        }
		
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	public void StartDuel()
	{
		duelLabel.SetActive (true);
		// Fades 1 to 0 over 1.2 seconds while scaling to 1 over 0.8; DisableDuelLabel then zeroes
		// scale, so the next call grows the label from nothing.
		TweenAlpha ta = TweenAlpha.Begin (duelLabel, 1.2f, 1f, 0f); 
		TweenScale.Begin (duelLabel,0.8f, Vector3.one);
		ta.AddOnFinished (DisableDuelLabel);
	}

	public void StartTimeout()
	{
		timeoutLabel.SetActive (true);
		TweenAlpha ta = TweenAlpha.Begin (timeoutLabel, 1.2f, 1f, 0f); 
		TweenScale.Begin (timeoutLabel,0.8f, Vector3.one);
		ta.AddOnFinished (DisableTimeoutLabel);

		if (PhotonNetwork.isMasterClient && !LocalGameData.GeneralData.FirstPlay) {
			Singleton<AnalyticsController>.Instance.TrackMatchResult (MatchResult.Timeout);
		}
	}

	void DisableTimeoutLabel()
	{
		UILabel label = timeoutLabel.GetComponent <UILabel> ();
		label.alpha = 0f;
		label.transform.localScale = Vector3.zero;
		label.gameObject.SetActive (false);
	}

	void DisableDuelLabel()
	{
		UILabel label = duelLabel.GetComponent <UILabel> ();
		label.alpha = 0f;
		label.transform.localScale = Vector3.zero;
		label.gameObject.SetActive (false);
	}

	public void WatchAd()
	{
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			Debug.Log("Ads only works on mobile devices!");
			return;
		}
		
		matchmaking.IsWatchingAds = true;
		
		AdsController.WatchRewardedVideo(WatchedVideo, null);
	}

	void WatchedVideo()
	{
		HideAdButtons();

        if (isEventBattle)
        {
            // Only the shown number is doubled; the stored score is sent with the flag true and is
            // not changed here.
            scoreLabel.text = (halloweenBattle.Score * 2).ToString();
            LocalGameData.SpecialEventData.SendEventResult(halloweenBattle.Score, true);
        }
        else
        {
            // Pays the reward a second time, then doubles goldReward for the labels: a 20 reward
            // adds another 20 and the labels read 40.
            LocalGameData.CurrencyData.AddGold(goldReward);
            goldReward *= 2;

            StartCoroutine(CoinsAnim(goldReward, victory.activeInHierarchy ? coinsTarget[0] : coinsTarget[1]));
        }
	}

	IEnumerator CoinsAnim(int coinReward, Transform coinTarget)
	{
		float x = 0, y = 0, newScale = 0.1f;
		Vector3 prePos = Vector3.zero;
		int index = 0;
		
		// Bursts coins from the chest to a random point up to 0.2 sideways and 0.1 to 0.5 up; half
		// a second later each flies to the target, 0.1 seconds apart.
		for (int i = 0; i < 10; i++)
		{
			coins[i].gameObject.SetActive(true);
			coins[i].position = spriteChest.transform.position;
			x = UnityEngine.Random.Range(-0.2f, 0.2f);
			y = UnityEngine.Random.Range(0.1f, 0.5f);
			prePos = coins[i].position + new Vector3(x, y, 0);
			iTween.MoveTo(coins[i].gameObject, iTween.Hash("position", prePos, "time", 2f, "easetype", "easeOutCirc"));
		}
	
		yield return new WaitForSeconds(0.5f);
	
		while(index < 10)
		{
			iTween.MoveTo(coins[index].gameObject, iTween.Hash("position", coinTarget.position, "time", 0.75f, "easetype", "easeInBack"));
			index++;
			
			if(index % 1 == 0)
			{
				// newScale flips between 0 and 0.1, so the chest scale alternates 1.1 and 1.0, one
				// pulse per coin.
				newScale = 0.1f - newScale;
				TweenScale.Begin(spriteChest.gameObject, 0.09f, new Vector3(1.1f - newScale, 1.1f - newScale, 1.1f - newScale));
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		
		foreach(UILabel lb in labelsCoin)
		{
			lb.text = coinReward.ToString();		
		}
		
		yield return new WaitForSeconds(1f);
		
		for (int i = 0; i < coins.Length; i++)
		{
			coins[i].gameObject.SetActive(false);
		}
	}

	IEnumerator AdButtonsAnimation()
	{
		// Waits for the frame end so widths are read after layout; each width then ping-pongs down
		// by 40 and back.
		yield return new WaitForEndOfFrame();
		
		foreach(var b in adButtons)
		{
			UIWidget w = b.GetComponent<UIWidget>();
			
			TweenWidth tw = TweenWidth.Begin(w, 0.5f, w.width - 40);
			tw.style = UITweener.Style.PingPong;	
		}
	}

	public void HideAdButtons()
	{
		foreach(var b in adButtons)
		{
			b.SetActive(false);
		}
	}
}
