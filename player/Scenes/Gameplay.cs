// The Gameplay scene: the arena panel (the player's faction, rank badge and stars, the eight battle rewards and their
// timer, the fight, edit-deck, edit-team and back buttons), then the battle on the same scene.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void Gameplay ()
	{
		SceneManager.Register (SceneLoader.sceneGameplay, GameplayScene);
		BattleContent ();
	}

	static void GameplayScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		var matchmaker = Battle (root);

		// The arena panel fades out once a match is found.
		var arena = Child (root, "Arena");
		Set (matchmaker, "matchmakingPanel", arena);
		var fight = PopupButton (arena, "btnFight", matchmaker, "JoinRoom").GetComponent<UIButton> ();
		fight.isEnabled = false;
		Set (matchmaker, "fightButton", fight);
		Set (matchmaker, "factionIcon", Child (arena, "factionIcon", typeof (UISprite)).GetComponent<UISprite> ());
		var handler = Child (arena, "Buttons", typeof (MatchMakingHandler)).GetComponent<MatchMakingHandler> ();
		Set (handler, "simpleMatchMaker", matchmaker);
		foreach (var button in new[] { "btnEditCard", "btnEditTeam", "btnBack" }) {
			Set (handler, button, Child (handler.gameObject, button, typeof (UIButton)).GetComponent<UIButton> ());
		}

		// Eight rewards, each a sprite over its amount.
		var rewards = Child (arena, "Rewards", typeof (RewardsHandler)).GetComponent<RewardsHandler> ();
		var slots = Enumerable.Range (0, 8).Select (i => Child (rewards.gameObject, "reward" + i, typeof (UISprite))).ToArray ();
		Set (rewards, "rewards", slots);
		Set (rewards, "rewardsLabels", slots.Select (slot => Label (slot, slot.name + "Label")).ToArray ());

		var badge = Child (arena, "Ranking", typeof (RankingHandler), typeof (RankingStars));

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
