/*
 * Spawns the skill card for the player's chosen faction and plays it on the first ally when the
 * match starts; a NEUTRAL faction gets no card.
 */
using UnityEngine;

public class FactionSkillController : MonoBehaviour
{
	private MatchFSM matchFSM;
	public GameObject[] factionSkillCard;
	public Transform cardSlot;
	private GameObject choosenCard;

	private void Start ()
	{
		if (LocalGameData.HeroData.ChosenFaction == Faction.NEUTRAL) {
			return;
		}
		matchFSM = FindObjectOfType<MatchFSM> ();
		matchFSM.onStartMatch += OnGameStart;
		// The array is indexed by the Faction enum value, so its order must match the enum.
		choosenCard = Instantiate (factionSkillCard[(int)LocalGameData.HeroData.ChosenFaction], cardSlot);
		choosenCard.transform.localPosition = Vector3.zero;
	}

	private void OnGameStart ()
	{
		Debug.Log ("ADDING FACTION SKILL");
		choosenCard.GetComponent<CardViewController> ().DoAction (TargetManager.GetAllies ()[0]);
		// Unsubscribing here makes the skill fire only once.
		matchFSM.onStartMatch -= OnGameStart;
	}
}
