/*
 * Lists achievement quests in a grid: GetMaxProgress maps a short code to its target count, and
 * HideQuest removes one quest and hides the popup when the grid has none left.
 */
using UnityEngine;

public class PopupAchievements : MonoBehaviour {

	[SerializeField] private GameObject _questPrefab;
	[SerializeField] private UIWidget _containerWidget;
	[SerializeField] private UIGrid _grid;

	public void ShowPopup(string shortCode, bool isDailyMission)
	{
	}
	
	private int GetMaxProgress(string shortCode)
	{
		switch (shortCode)
		{
			case "completeRewards":
				return LocalGameData.GeneralData.RewardsResources.Length;
			
			case "battle3":
			case "battle3faction":
			case "useHero3":
				return 3;

			case "battle5":
			case "battle5faction":
			case "useHero5":
				return 5;

			default:
				// Unknown short codes get a target of 0.
				return 0;
		}
	}

	private void HideQuest(GameObject quest)
	{
		quest.SetActive(false);
		
		_grid.Reposition();
		_grid.RemoveChild(quest.transform);
		if (_grid.GetChildList().Count <= 0)
			gameObject.SetActive(false);
	}
}
