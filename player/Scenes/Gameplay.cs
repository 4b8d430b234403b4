// The Gameplay scene (the arena): for now only the arena panel's rank badge, which shows the rank and its stars and
// asks once for a store rating; the rest of the arena (matchmaking, board, battle) comes with its own issue.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void Gameplay ()
	{
		SceneManager.Register (SceneLoader.sceneGameplay, GameplayScene);
	}

	static void GameplayScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var badge = Child (root, "Ranking", typeof (RankingHandler), typeof (RankingStars));

		// One badge per five ranks, 0 to 10.
		var ranks = new GameObject[11];
		for (int i = 0; i < ranks.Length; i++) {
			ranks [i] = Child (badge, "rank" + i);
		}
		Set (badge.GetComponent<RankingHandler> (), "ranks", ranks);

		// One star group per ten ranks, with as many stars as each of those ranks needs (3 to 7).
		var groups = new GameObject[5];
		for (int i = 0; i < groups.Length; i++) {
			groups [i] = Child (badge, "stars" + i);
			for (int star = 0; star < 3 + i; star++) {
				Child (groups [i], "star" + star, typeof (UISprite));
			}
		}
		Set (badge.GetComponent<RankingStars> (), "starsGroup", groups);
	}
}
