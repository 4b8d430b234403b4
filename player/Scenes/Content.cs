// The game's content in Resources: a card model per card id and a hero per hero id, as many as the backend's
// card and hero stats hold (their stats come from the backend once signed in; what they do in battle is in
// BattleContent.cs), and the built-in localization
// that NGUI reads until the backend's LOCALIZATION property replaces it (the texts shown before sign-in).
using UnityEngine;

public static partial class Scenes
{
	// The action points each card costs, by card id from 1.
	static readonly int[] cardApCosts = { 2, 2, 3, 1, 2, 2, 1, 3, 3, 4, 2, 3, 4 };
	const int heroCount = 18;

	const string builtInLocalization =
		"KEY,English,Portuguese-BR,Espanol-ES,Russian,German\n" +
		"Connecting,Connecting...,Conectando...,Conectando...,Подключение...,Verbinde...\n" +
		"NoConnection,No connection,Sem conexão,Sin conexión,Нет соединения,Keine Verbindung\n" +
		"NotAuthenticated,Could not sign in,Não foi possível entrar,No se pudo entrar,Не удалось войти,Anmeldung fehlgeschlagen\n" +
		"Ok,OK,OK,OK,ОК,OK\n" +
		"Retry,Retry,Tentar de novo,Reintentar,Повторить,Wiederholen\n";

	static void Content ()
	{
		Resources.Register ("Localization", () => new TextAsset (builtInLocalization));
		for (int id = 1; id <= cardApCosts.Length; id++) {
			int cardID = id;
			Resources.Register ("Cards/Card" + cardID, () => {
				var card = new GameObject ("Card" + cardID, typeof (CardModel));
				Set (Set (card.GetComponent<CardModel> (), "cardID", cardID), "m_apCost", cardApCosts [cardID - 1]);
				CardActions (card, cardID);
				return card;
			});
		}
		for (int id = 1; id <= heroCount; id++) {
			int heroID = id;
			Resources.Register ("Heroes/Hero" + heroID, () => {
				var hero = new GameObject ("Hero" + heroID, typeof (HeroStats));
				hero.GetComponent<HeroStats> ().heroID = heroID;
				HeroAttackOf (hero);
				return hero;
			});
		}
	}
}
