using UnityEngine;
using System;
using System.Collections;
using com.zaltelio.standards;

/// <summary>
/// Battle-rewards board. It shows eight reward slots, a countdown to the next refresh, and unlocks
/// gold and rewards achievements.
/// </summary>
public class RewardsHandler : MonoBehaviour
{
	[SerializeField] private GameObject[] rewards = null;
	[SerializeField] private string _contractCompleteSpriteName = "folha arrancada";
	[SerializeField] private UILabel[] rewardsLabels = null;
	[SerializeField] private UILabel rewardTime = null;
	[SerializeField] private UILabel nameLabel = null;

	private bool hasRefreshed;
	private IEnumerator updateTimeCoroutine;
	private string[] rewardSpriteNames;

	void OnEnable()
	{
		// Resumes the countdown that OnDisable stopped; Start starts it the first time.
		if (updateTimeCoroutine != null)
			StartCoroutine(updateTimeCoroutine);
	}

	void OnDisable()
	{
		// Stops the periodic countdown refresh while the board is hidden.
		if (updateTimeCoroutine != null)
			StopCoroutine(updateTimeCoroutine);
	}
	
	void Start()
	{
		updateTimeCoroutine = WaitUpdateTime();
		StartCoroutine(updateTimeCoroutine);
		// Reward slots are filled after the countdown starts. The first UpdateTime call may
		// already trigger a refresh, and OnRefresh calls CheckRewards again.
		CheckRewards();
		nameLabel.text = LocalGameData.PersonalData.PlayerName;
		// Only the highest threshold reached is unlocked here. With 6000 gold, only the 5000
		// achievement is requested in this call.
		if (LocalGameData.CurrencyData.Gold >= 5000)
		{
			GamePlatform.UnlockAchievement("ACHIEVEMENT_ID_GOLD_5000");
		}
		else if (LocalGameData.CurrencyData.Gold >= 3000)
		{
			GamePlatform.UnlockAchievement("ACHIEVEMENT_ID_GOLD_3000");
		}
		else if (LocalGameData.CurrencyData.Gold >= 1000)
		{
			GamePlatform.UnlockAchievement("ACHIEVEMENT_ID_GOLD_1000");
		}
	}

	/// <summary>
	/// Refreshes the countdown every 15 seconds. The label shows minutes, so this delay is enough.
	/// </summary>
	private IEnumerator WaitUpdateTime()
	{
		while(true)
		{
			UpdateTime();
			yield return new WaitForSeconds(15f);
		}
	}

	/// <summary>
	/// Expects eight slots in rewards, rewardsLabels and RewardsResources. Slots 3, 5 and 7 show a
	/// diamond bonus and the rest show gold.
	/// </summary>
	private void CheckRewards()
	{
		// The slots' own sprites, kept so that a refresh can give them back to slots won before.
		if (rewardSpriteNames == null)
			rewardSpriteNames = Array.ConvertAll(rewards, x => x.GetComponent<UISprite>().spriteName);

		for (int i = 0; i < 8; i++)
		{
			rewardsLabels[i].text = (i == 3 || i == 5 || i == 7) ? LocalGameData.CurrencyData.GetCalculatedBonus(LocalGameData.GeneralData.RewardsResources[i].Diamond).ToString() : LocalGameData.CurrencyData.GetCalculatedBonus(LocalGameData.GeneralData.RewardsResources[i].Gold).ToString();

			// Slots below RewardsWin are already won. The slot equal to RewardsWin is the next one
			// and shows as it was built. Slots above it are greyed out.
			if (i < LocalGameData.GeneralData.RewardsWin)
			{
				rewards[i].GetComponent<UISprite>().spriteName = _contractCompleteSpriteName;
				Transform rewardTransform = rewards[i].transform;

				for (int j = 0; j < rewardTransform.childCount; j++)
				{
					rewardTransform.GetChild(j).gameObject.SetActive(false);
				}

				// Winning slot 7, the last one, means every reward was collected.
				if (i == 7)
				{
					GamePlatform.UnlockAchievement("ACHIEVEMENT_ID_ALL_REWARDS");
				}
			}
			else
			{
				// A refresh lowers RewardsWin, so a slot won before gets its sprite and children back.
				rewards[i].GetComponent<UISprite>().spriteName = rewardSpriteNames[i];

				for (int j = 0; j < rewards[i].transform.childCount; j++)
				{
					rewards[i].transform.GetChild(j).gameObject.SetActive(true);
				}
			}

			if (i > LocalGameData.GeneralData.RewardsWin)
			{
				foreach (UISprite sprite in rewards[i].GetComponentsInChildren<UISprite>())
				{
					sprite.color = Color.grey;
				}

				rewards[i].GetComponentInChildren<UILabel>().color = Color.grey;
			}
		}
	}

	private void UpdateTime()
	{
		// Time left is the last refresh time plus the interval, minus now. All values are in UTC.
		TimeSpan span = LocalGameData.GeneralData.RewardsTime + LocalGameData.MetaData.BattleRewardsRefreshInterval - DateTime.UtcNow;

		if (span.TotalSeconds <= 0)
		{
			// hasRefreshed stops a second Refresh request while one is pending. OnRefresh clears
			// it.
			if (!hasRefreshed)
			{
				hasRefreshed = true;
				LocalGameData.GeneralData.Refresh(OnRefresh);
			}
		}
		else
		{
			int minutes = span.Minutes;
			// Minutes shown are never 0 while time remains. With 30 seconds left the label reads
			// 00:01, not 00:00.
			if (span.Minutes == 0)
			{
				minutes = 1;
			}

			rewardTime.text = string.Format("{0:00}:{1:00}", (int)span.TotalHours, minutes);
		}
	}

	private void OnRefresh()
	{
		hasRefreshed = false;
		CheckRewards();
	}
}
