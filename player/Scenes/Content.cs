// The game's content prefabs in Resources: a card model per card id and a hero per hero id, as many as the
// backend's card and hero stats hold. Their stats come from the backend once signed in.
using UnityEngine;

public static partial class Scenes
{
	const int cardCount = 12;
	const int heroCount = 9;

	static void Content ()
	{
		for (int id = 1; id <= cardCount; id++) {
			int cardID = id;
			Resources.Register ("Cards/Card" + cardID, () => {
				var card = new GameObject ("Card" + cardID, typeof (CardModel));
				Set (card.GetComponent<CardModel> (), "cardID", cardID);
				return card;
			});
		}
		for (int id = 1; id <= heroCount; id++) {
			int heroID = id;
			Resources.Register ("Heroes/Hero" + heroID, () => {
				var hero = new GameObject ("Hero" + heroID, typeof (HeroStats));
				hero.GetComponent<HeroStats> ().heroID = heroID;
				return hero;
			});
		}
	}
}
