// The game's content in Resources: a card model per card id and a hero per hero id, as many as the backend's
// card and hero stats hold (their stats come from the backend once signed in; what they do in battle is in
// BattleContent.cs), and the built-in localization
// that NGUI reads until the backend's LOCALIZATION property replaces it (the texts shown before sign-in).
using UnityEngine;

public static partial class Scenes
{
	// The action points each card costs, by card id from 1.
	static readonly int[] cardApCosts = { 2, 2, 3, 1, 2, 2, 1, 3, 3, 4, 2, 3, 4 };
	// What the card description shows of each card: its effect, the effect's value at level 1 (a tenth more each level)
	// and the board slots it targets, as its actions in BattleContent.cs do.
	static readonly CardEffects[] cardEffects = {
		CardEffects.Damaged, CardEffects.LifeAddition, CardEffects.Damaged, CardEffects.Damaged, CardEffects.StatsPenalty,
		CardEffects.Damaged, CardEffects.StatsBonus, CardEffects.Damaged, CardEffects.LifeAddition, CardEffects.Damaged,
		CardEffects.Damaged, CardEffects.Damaged, CardEffects.Damaged
	};
	static readonly int[] cardEffectValues = { 10, 15, 8, 15, 3, 3, 3, 20, 10, 12, 20, 18, 30 };
	static readonly CardTargets[] cardTargets = {
		CardTargets.FrontSingle, CardTargets.All, CardTargets.All, CardTargets.FrontSingle, CardTargets.FrontSingle,
		CardTargets.FrontSingle, CardTargets.FrontSingle, CardTargets.All, CardTargets.All, CardTargets.All,
		CardTargets.BackSingle, CardTargets.FrontSingle, CardTargets.FrontSingle
	};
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
				var model = Set (Set (card.GetComponent<CardModel> (), "cardID", cardID), "m_apCost", cardApCosts [cardID - 1]);
				var effect = Set (Set (new CardEffectData (), "_cardEffect", cardEffects [cardID - 1]), "_effectValue", cardEffectValues [cardID - 1]);
				model.cardEffectDatas = new[] { Set (effect, "_levelMultiplier", 0.1f) };
				model.cardTarget = cardTargets [cardID - 1];
				model.targetAttackType = effect.CardEffect == CardEffects.LifeAddition ? AttackType.HEAL : AttackType.DAMAGE;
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
