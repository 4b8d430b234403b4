/*
 * Reads the player's rank and stars once, on Start. Unless this is the first play, it unlocks the
 * achievement for the highest rank tier reached and submits the rank to a leaderboard. It then
 * shows one badge and the rank label, and passes the star state to a RankingStars on the same
 * object. From rank 3 it asks for a store rating once, recording in local save data that it has
 * asked.
 */
using UnityEngine;
using com.zaltelio.standards;

public class RankingHandler : MonoBehaviour {
	
	private int rank = 0;
	private int currentStars = 0;

	[SerializeField] GameObject[] ranks;
	[SerializeField] UILabel rankLabel;

	void Start () 
	{
		SetRank ();
	}
	
	void SetRank()
	{
		rank = LocalGameData.RankingData.Ranking;
		// Minus one turns the star count into the zero-based index of the last earned star; zero
		// stars gives -1, which RankingStars takes as none filled.
		currentStars = LocalGameData.RankingData.AccumulatedStars - 1;
		
		CalculateRank ();
	}

	void CalculateRank()
	{
		if (!LocalGameData.GeneralData.FirstPlay)
		{
			// Tiers are tested from the highest down, so only the highest one reached is unlocked
			// on each call.
			if (rank >= 50)
				GamePlatform.UnlockAchievement ("YOUR_ACHIEVEMENT_LEGEND_ID");
			else if (rank >= 40)
				GamePlatform.UnlockAchievement ("YOUR_ACHIEVEMENT_MASTER_ID");
			else if (rank >= 30)
				GamePlatform.UnlockAchievement ("YOUR_ACHIEVEMENT_CHAMPION_ID");
			else if (rank >= 20)
				GamePlatform.UnlockAchievement ("YOUR_ACHIEVEMENT_ADVENTURER_ID");
			else if (rank >= 10)
				GamePlatform.UnlockAchievement ("YOUR_ACHIEVEMENT_APPRENTICE_ID");

			GamePlatform.SubmitScore ("YOUR_LEADERBOARD_CURRENT_RANKING_ID", rank);
		}

		foreach (GameObject rankBadge in ranks)
		{
			rankBadge.SetActive(false);
		}

		// rank / 5 is integer division, so CeilToInt gets a whole number: rank 23 gives 4, and
		// rank 60 gives 12, clamped to 10, so ranks needs at least 11 entries.
		int rankIndex = Mathf.Clamp(Mathf.CeilToInt(rank / 5), 0, 10);
		ranks [rankIndex].SetActive (true);

        rankLabel.text = rank >= 50? Localization.Get ("char18_name").ToUpper() : rank.ToString();

		var stars = gameObject.GetComponent<RankingStars>();

		if (stars)
		{
			// Rank 23 gives group 2, and ranks of 50 and above clamp to 4, although RankingStars
			// hides every group once the max flag is true.
			int groupIndex = Mathf.Clamp(Mathf.FloorToInt(rank / 10), 0, 4);
			stars.ShowStars(groupIndex,currentStars,rank >= 50);
		}

		if (rank >= 3 && !LocalSaveData.LocalData.HasShownRate)
		{
			// The flag is saved before the popup opens, so the rating prompt appears once whatever
			// the player answers.
			LocalSaveData.LocalData.HasShownRate = true;
			Modals.ShowRatePopup (this.ConfirmRate);
		}
	}

	private void ConfirmRate()
	{
		Application.OpenURL(BatlURL.GetStoreURL ());
	}
}
