/*
 * Counts quests that are ready to claim: unearned achievements whose progress has reached their
 * maximum, and unearned missions at full progress. It then shows the alert icon when there is at
 * least one, and writes the count to the label if a label is set.
 */
using UnityEngine;
using static Game.Backend.DataModels.AchievementsData;

public class QuestsAlert : MonoBehaviour 
{	
	public void CheckQuestsAlert()
	{
		int alerts = 0;
		
		// Achievements that are not loaded count none; the missions below are counted all the same.
		for(int i = 0; LocalGameData.AchievementsData.Achievements != null && i < LocalGameData.AchievementsData.Achievements.Length; i++)
		{
			Achievement achievement = LocalGameData.AchievementsData.Achievements[i];
			
			if (!achievement.HasEarned)
			{
                // The progress counter is looked up by the part of the short code before its first
                // underscore, so achievements that share a prefix read the same counter; a code
                // with no underscore uses the whole string.
                string achieveType = achievement.ShortCode.Split('_')[0];
				float currentProgress = LocalGameData.AchievementsData.GetCurrentProgress(achieveType);
				
				// Progress 7 against a maximum of 10 gives 0.7 and is not counted, while 10 of 10
				// is counted.
				if ((currentProgress / achievement.MaxProgress) >= 1.0f)
					alerts++;
			}
		}

        for (int i = 0; i < LocalGameData.GeneralData.Missions.Length; i++)
        {
            Game.Backend.DataModels.GeneralData.Mission mision = LocalGameData.GeneralData.Missions[i];

            if (!mision.HasEarned)
            {
                // Mission progress is already a fraction, so 1.0 means complete.
                if (mision.Progress >= 1.0f)
                    alerts++;
            }
        }

		questsAlertIcon.SetActive(alerts >= 1);
		
		if (questsLabel != null)
			questsLabel.text = alerts.ToString();
	}

	[SerializeField] private GameObject questsAlertIcon;
	[SerializeField] private UILabel questsLabel;
}
