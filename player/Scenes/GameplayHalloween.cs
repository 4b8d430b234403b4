// The GameplayHalloween scene: the event battle against the boss on the arena's battle objects, with the score
// counter; and the boss's AI prefab.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// The boss's team: the strongest hero (18) in slot 1, where HalloweenBattle looks for the boss.
	static readonly (Faction faction, int[] heroes, int[] deck)[] bossTeam = {
		(Faction.PURPLE, new[] { 4, 18, 10, 15, 6, 12 }, new[] { 1, 3, 4, 8, 12, 6, 2, 11 }),
	};

	static partial void GameplayHalloween ()
	{
		SceneManager.Register (SceneLoader.sceneGameplayHalloween, GameplayHalloweenScene);
		AIOpponent ("IA_Player_Halloween", IADifficulty.MEDIUM, 1.5f, 3, false, bossTeam);
	}

	static void GameplayHalloweenScene ()
	{
		var root = new GameObject ("UIRoot", typeof (UIRoot));
		// The battle's objects come first: HalloweenBattle starts the match in its Awake, on the wired matchmaker.
		var matchmaker = Battle (root);
		// The arena's panel, with its fight button, stays hidden in a single-player match.
		var arena = InactiveChild (root, "Arena");
		Set (matchmaker, "matchmakingPanel", arena);
		Set (matchmaker, "fightButton", Child (arena, "btnFight", typeof (UIButton)).GetComponent<UIButton> ());
		var halloween = Child (root, "Halloween", typeof (HalloweenBattle)).GetComponent<HalloweenBattle> ();

		// The result shows the score in place of the coins, and its close leaves the event.
		Set (root.GetComponentInChildren<VictoryShowdown> (), "halloweenBattle", halloween);
	}
}
