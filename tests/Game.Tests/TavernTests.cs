// The Tavern's jobs for a returning player who taps the "Tavern" building: the team, arranging it by dragging,
// faction tabs and plates, hero info and upgrade, buying a hero, saving the team and leaving.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TavernTests
{
	/// <summary>
	/// A returning player (starting with heroes 1 to 6, one per faction, all on the team), past the title and in the Tavern.
	/// </summary>
	static Play InTavern (Action<JsonNode> change = null)
	{
		var game = Play.Returning (account => {
			account ["displayName"] = "Tester";
			change?.Invoke (account);
		});
		game.Wait (1);
		game.Start ();
		game.Tap ("Buildings/Tavern");
		game.Wait (0.5f);
		Assert.Equal (SceneLoader.sceneTavern, SceneManager.GetActiveScene ().name);
		return game;
	}

	/// <summary>
	/// The player owns these heroes, the first six of them on the team.
	/// </summary>
	static Action<JsonNode> Owning (params int[] heroIds) => account => {
		account ["data"] ["heroes"] ["allHeroes"] = new JsonArray (heroIds.Select (id => (JsonNode) new JsonObject { ["heroID"] = id }).ToArray ());
		account ["data"] ["heroes"] ["selectedIndexes"] = new JsonArray (0, 1, 2, 3, 4, 5);
	};

	static string Sprite (string path) => Commands.Find (path).GetComponent<UISprite> ().spriteName;

	static string HeroOn (int surface) => Sprite ("Surface" + surface + "/heroVisual/HeroCardVisual/heroSprite");

	// The factions of the plates shown, the main one first.
	static string Plates () => string.Join (" ", Enumerable.Range (0, 3).Select (i => "factionPlate" + i).Where (p => Commands.Find (p) != null).Select (p => Sprite (p + "/factionSprite")));

	static JsonNode Heroes () => Play.Account () ["data"] ["heroes"];

	[Fact]
	public void TheTeamThePlatesAndTheTabsHeroesShowWithTheUnownedOnesPriced ()
	{
		using var game = InTavern ();
		Assert.Equal (new[] { "hero1", "hero2", "hero3", "hero4", "hero5", "hero6" }, Enumerable.Range (0, 6).Select (HeroOn));
		// One hero of each faction: no faction leads, the main plate is neutral.
		Assert.Equal ("faction_neutral", Plates ());

		var screen = game.Screen ();
		Assert.Contains ("label skillLabel: Yellow heroes hit harder", screen);
		Assert.Contains ("buttons: FactionCard(Clone), Hero7, Hero13, Hero18, buttonInfo", screen);
		Assert.Equal ("250", game.Text ("Hero7/HeroCardVisual/diamondPriceLabel"));
		Assert.Equal ("2000", game.Text ("Hero18/HeroCardVisual/diamondPriceLabel"));
		Assert.Equal (Color.gray, Commands.Find ("Hero7/HeroCardVisual/heroSprite").GetComponent<UISprite> ().color);

		// Leaving saves the team with the neutral faction the plate shows.
		game.Tap ("Heading/btnBack");
		game.Wait (0.1f);
		Assert.Equal ("NEUTRAL", (string) Heroes () ["chosenFaction"]);
	}

	[Fact]
	public void ACardDraggedOntoASurfaceTakesItsPlaceAndTwoSurfacesSwap ()
	{
		using var game = InTavern (Owning (1, 2, 3, 4, 5, 6, 7));
		game.Drag ("Hero7", "Surface1");
		Assert.Equal ("hero7", HeroOn (1));
		Assert.False (game.Shown ("Hero7"));
		// Two yellow heroes lead now; the red one went back to the grid.
		Assert.Equal ("faction_yellow", Plates ());
		game.Tap ("tabRED");
		Assert.Contains ("buttons: FactionCard(Clone), Hero8, Hero14, Hero2, buttonInfo", game.Screen ());

		game.Drag ("Surface0", "Surface1");
		Assert.Equal ("hero7", HeroOn (0));
		Assert.Equal ("hero1", HeroOn (1));
	}

	[Fact]
	public void TabsFilterTheGridPlatesSwapOntoTheMainOneAndAFactionCardDescribesItsFaction ()
	{
		using var game = InTavern (Owning (1, 7, 13, 2, 8, 14, 3));
		Assert.Equal ("faction_yellow faction_red", Plates ());
		game.Tap ("factionPlate1");
		Assert.Equal ("faction_red faction_yellow", Plates ());

		game.Tap ("tabGREEN");
		Assert.Contains ("buttons: FactionCard(Clone), Hero9, Hero3, buttonInfo", game.Screen ());
		game.Tap ("FactionCard(Clone)");
		Assert.Equal ("Green", game.Text ("FactionInfo/title"));
		Assert.Equal ("Green heroes heal over time", game.Text ("FactionInfo/body"));
		game.Tap ("FactionInfo/btnClose");
		Assert.False (game.Shown ("FactionInfo"));
	}

	[Fact]
	public void AnUpgradeIsPaidThenTheHeroShowsItsNewLevelAndShortHeroExperienceDisablesTheNext ()
	{
		using var game = InTavern ();
		game.Tap ("Surface1/buttonInfo");
		Assert.Equal ("Archer", game.Text ("HeroInfo/heroName"));
		Assert.Equal ("90", game.Text ("HeroInfo/hp"));
		Assert.Equal ("12", game.Text ("HeroInfo/hit"));
		Assert.StartsWith ("[34130AFF]10% Fire", game.Text ("HeroInfo/resistenceValue"));
		Assert.Equal ("100", game.Text ("HeroInfo/upgradeLabel"));

		game.Tap ("upgradeButton");
		Assert.Contains ("label goldCostText: 100", game.Screen ());
		game.Tap ("posBtn");
		game.Wait (0.5f);
		Assert.Equal ("99", game.Text ("HeroInfo/hp"));
		Assert.Equal ("13", game.Text ("HeroInfo/hit"));
		Assert.Equal ("Level 2", game.Text ("HeroInfo/levelLabel"));
		Assert.Equal ("Level 2", game.Text ("Surface1/heroVisual/HeroCardVisual/levelLabel"));
		Assert.Contains ("label gold: 900", game.Screen ());
		var balance = Play.Account () ["balance"];
		Assert.Equal ((900, 30, 2), ((int) balance ["gold"], (int) balance ["heroExp"], (int) balance ["playerExp"]));
		Assert.Equal (1, (int) Heroes () ["levels"].AsArray ().Single (l => (int) l ["heroID"] == 2) ["level"]);

		// The next level needs 40 hero experience; 30 are left.
		Assert.False (Commands.Tap ("upgradeButton"));
	}

	[Fact]
	public void AnUnownedHeroIsBoughtForDiamonds ()
	{
		using var game = InTavern (account => account ["balance"] ["diamond"] = 300);
		game.Tap ("Hero7");
		Assert.Equal ("250", game.Text ("buyButton/buyPriceLabel"));
		game.Tap ("buyButton");
		game.Tap ("posBtn");
		game.Wait (0.5f);

		Assert.False (game.Shown ("HeroInfo"));
		Assert.Contains ("label diamond: 50", game.Screen ());
		Assert.Equal (50, Play.Balance ("diamond"));
		Assert.Contains (Heroes () ["allHeroes"].AsArray (), h => (int) h ["heroID"] == 7);
		// Owned now: no price, and it can join the team.
		Assert.Equal ("", game.Text ("Hero7/HeroCardVisual/diamondPriceLabel"));
		game.Drag ("Hero7", "Surface0");
		Assert.Equal ("hero7", HeroOn (0));
	}

	[Fact]
	public void BackWarnsOfAnIncompleteTeamElseSavesItAndALaterStartShowsIt ()
	{
		using var game = InTavern ();
		game.Drag ("Surface0", "sView");
		Assert.False (game.Shown ("Surface0/heroVisual"));
		game.Tap ("Heading/btnBack");
		Assert.Contains ("label bodyText: Complete your team", game.Screen ());
		game.Tap ("posBtn");

		game.Drag ("Hero1", "Surface0");
		game.Drag ("Surface0", "Surface5");
		game.Tap ("Heading/btnBack");
		game.Wait (0.1f);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		game.Wait (6);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		Assert.Equal ("[5,1,2,3,4,0]", Heroes () ["selectedIndexes"].ToJsonString ());

		using var later = new Play (game.DataDir);
		later.Wait (6);
		later.Tap ("Buildings/Tavern");
		later.Wait (0.5f);
		Assert.Equal ("hero6", HeroOn (0));
		Assert.Equal ("hero1", HeroOn (5));
	}

	[Fact]
	public void TheBackKeyClosesAnOpenDescriptionAndTheTavernStays ()
	{
		using var game = InTavern ();
		game.Tap ("Surface0/buttonInfo");
		Commands.Key ("escape", 0);
		Assert.False (game.Shown ("HeroInfo"));
		game.Tap ("FactionCard(Clone)");
		Commands.Key ("escape", 0);
		Assert.False (game.Shown ("FactionInfo"));
		game.Wait (0.5f);
		Assert.Equal (SceneLoader.sceneTavern, SceneManager.GetActiveScene ().name);
	}
}
