/*
 * Shows the stars for one rank group. It hides every group, leaves them all hidden at max rank,
 * and otherwise shows the chosen group. It fills the stars up to index currentStars, empties the
 * rest, and punch-scales the newest filled star.
 */
using UnityEngine;

public class RankingStars : MonoBehaviour {
	[SerializeField] GameObject[] starsGroup;
	[SerializeField] string _fullStarSpriteName = "star_full";
	[SerializeField] string _emptyStarSpriteName = "star_empty";

	public void ShowStars(int groupIndex, int currentStars, bool isMax)
	{
		foreach(GameObject group in starsGroup)
		{
			group.SetActive (false);
		}

		if (isMax)
			return;

		starsGroup [groupIndex].SetActive (true);

		// -1 means no star earned: the group stays visible with its sprites unchanged and no
		// punch.
		if (currentStars < 0)
			return;

		Transform visibleGroup = starsGroup [groupIndex].transform;

		// "punch" scale tweener in current star (on top of fullStarSpriteName)
		iTween.PunchScale (visibleGroup.GetChild (currentStars).gameObject, iTween.Hash (
			"amount", new Vector3(1.5f, 1.5f, 1.5f), 
			"time", 	.5f, 
			"delay", 	.1f));

		for (var i = 0; i < visibleGroup.childCount; i++)
        {
			// With currentStars 2, children 0 to 2 get the full sprite and children 3 onward get
			// the empty one.
			visibleGroup.GetChild(i).GetComponent<UISprite>().spriteName = i > currentStars
                ? _emptyStarSpriteName
                : _fullStarSpriteName;
        }
    }
}
