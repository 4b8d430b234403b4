/*
 * Runs a single-player event match against an AI opponent, scores hits and deaths on the enemy
 * team, and sends that score when the match ends. Awake finds the scene's match objects,
 * subscribes to the pre-match and end events and starts the match. Two seconds later,
 * SetupScoreCounter hooks the death event of every t2 hero and the attack event of the boss.
 */
using UnityEngine;
using System.Collections;

public class HalloweenBattle : MonoBehaviour {
    
     [SerializeField] private GameObject blockHelper;
     [SerializeField] private UILabel scoreLabel;

     public int Score { get; private set; }

     private SimpleMatchMaker matchMaker;
     private TableController tableController;
     private BattleTextHandler battleTextHandler;
     private MatchFSM matchFSM;
     private HeroModel bossModel;

     void Awake() {
          matchMaker = FindObjectOfType<SimpleMatchMaker>();
          tableController = FindObjectOfType<TableController>();
          battleTextHandler = FindObjectOfType<BattleTextHandler>();
          matchFSM = FindObjectOfType<MatchFSM>();

          matchFSM.onPreMatch += OnPreMatchStarted;
          matchFSM.onEndMatch += OnMatchEnded;

          matchMaker.IsTutorialMatch = true;
          matchMaker.StartSinglePlayerMatch("IA_Player_Halloween");

          // Invoke finds the method by its name string, so renaming SetupScoreCounter stops the
          // hookup without any compile error.
          Invoke("SetupScoreCounter", 2f);
     }

     private void OnPreMatchStarted() {
          StartCoroutine(DisableBlockHelper());
     }

     private IEnumerator DisableBlockHelper() {
     	  yield return new WaitForSeconds(1.5f);
     	  blockHelper.SetActive(false);
     }

     private void OnMatchEnded() {
          LocalGameData.SpecialEventData.SendEventResult(Score, false);
     }

     private void SetupScoreCounter() {
          for(int i = 0; i < tableController.t1.Length; i++) {
               
          }

          for(int i = 0; i < tableController.t2.Length; i++) {
              tableController.t2[i].heroModel.onDeath += OnTargetDeath;
          }

          // The boss is the second t2 hero and is also hooked for death above, so its death scores
          // 50 through the check in OnTargetDeath.
          bossModel = tableController.t2[1].heroModel;
          bossModel.onHeroAttacked += OnBossAttacked;
          Debug.Log("Setting boss as: " + bossModel.myName);
     }

     private void OnBossAttacked(HeroModel attacker) { 
     	 Debug.Log("ATTACKING BOSS: " + bossModel.armor);

     	 // A hit scores 1 only once the boss's armor is gone; while armor is above zero, hits add
     	 // nothing.
     	 if(bossModel.armor <= 0) {
     	    AddScore(1, attacker.gameObject);
     	 }
     }

     private void OnTargetDeath(HeroModel heroModel) {
        if(heroModel == bossModel) {
            this.AddScore(50, heroModel.gameObject);
        }
        else {
            this.AddScore(1, heroModel.gameObject);
        }
     }

     private void AddScore(int value, GameObject target) {
          Score += value;
          // The floating text travels from the target toward the score label.
          battleTextHandler.ShowScoreText(target, scoreLabel.transform.position, value, Color.yellow);

          scoreLabel.text = Score.ToString();
     }

     public void LeaveHalloweenBattle() {
        PhotonNetwork.LeaveLobby();
        PhotonNetwork.LeaveRoom(false);
        SceneLoader.Load(SceneLoader.sceneMainScreen);
     }
}
