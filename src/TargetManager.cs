/*
 * Maps a target rule and a side to a list of battlefield slots. t1 is the local team and t2 the
 * other team, each indexed by slot ID with the first three entries as the front row. Every static
 * entry point goes through a lazily found instance, which is created under the first UIRoot when
 * the scene has none. InternalGetTarget builds the list for each target type and may call itself
 * to fall back to another row. At the end it strips null or dead slots when asked. The static
 * mouseOverSlot and mouseDownSlot fields carry the current drag between Slot objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetManager : MonoBehaviour {
    /// <summary>
    /// Rebuilt by every InternalGetTarget call, including the recursive ones inside it. After such
    /// a call it holds the list that call returned.
    /// </summary>
    List<Slot> targets;

	public Slot[] t1,t2;
    public static Slot mouseOverSlot;

    private bool setupDone = false;
    private static TargetManager _instance;

    /// <summary>
    /// Looks the component up once and caches it. A new GameObject is parented to UIRoot.list[0]
    /// only when the scene has no TargetManager.
    /// </summary>
    private static TargetManager Instance{
        get {
            if(_instance == null){
                _instance = GameObject.FindObjectOfType<TargetManager>();
                if(_instance == null){
                    GameObject go = new GameObject();
                    go.name = "TargetManager";
                    _instance = go.AddComponent<TargetManager>();
                    go.transform.parent = UIRoot.list[0].transform;
                    go.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            return _instance;
        }
    }

	public static void SwapSlots(int slotNumber,int slotNumber2, int team = 1){
        Instance.SwapSlotsInternal(slotNumber, slotNumber2, team);
	}

    public static Slot[] GetIATeam() {
        return Instance.t2;
    }

    public static Slot[] GetEnemies()
    {
        return Instance.t2;
    }

    public static Slot[] GetAllies()
    {
        return Instance.t1;
    }

    /// <summary>
    /// isEnemyHero selects t2 when true and t1 when false, and isHuman false inverts that choice.
    /// Example: HeroAttack with an attacker that is not mine, aiming at enemies, passes false and
    /// so gets t1.
    /// </summary>
    public static List<Slot> GetTargets(TargetType targetType, bool isEnemyHero, int slot = 0, bool ignoreDeadCharacters = false, bool isHuman = true)
    {
        return Instance.InternalGetTarget(targetType, isEnemyHero, slot, ignoreDeadCharacters, isHuman);
    }

    /// <summary>
    /// Both numbers are 1-based, so 1 means index 0. This method only looks up the two slots and
    /// logs their names.
    /// </summary>
    public void SwapSlotsInternal(int slotNumber, int slotNumber2, int team = 1) {

        Slot slot1 = null, slot2 = null;

        if (team == 1) {
            slot1 = t1[slotNumber-1];
            slot2 = t1[slotNumber2 - 1];
        }
        else {
            slot1 = t2[slotNumber - 1];
            slot2 = t2[slotNumber2 - 1];
        }

        Debug.Log("Swapping: " + slot1.name + " " + slot2.name);
    }

    /// <summary>
    /// Waits 0.4 seconds, then re-enables the object's Animator.
    /// </summary>
    IEnumerator RestartAnim(GameObject go) {
        yield return new WaitForSeconds(.4f);
        go.GetComponent<Animator>().enabled = true;
        Debug.Log("Restarting Animation");
    }

    public List<Slot> InternalGetTarget(TargetType targetType, bool isEnemyHero, int slot, bool ignoreDeadCharacters, bool isHuman)
    {
        targets = new List<Slot>();

        if(!isHuman) {
            isEnemyHero = !isEnemyHero;
        }

        switch (targetType) {
            case TargetType.NONE:

                // NONE, like SELF below, returns only the slot at index slot on the chosen side.
                if (isEnemyHero) {
                    targets.Add(GetEnemies()[slot]);
                }
                else {
                    targets.Add(GetAllies()[slot]);
                }
                
                break;

            case TargetType.ALL:

                // ALL ignores isEnemyHero and returns every non-null slot of both teams, enemies
                // first.
                for (int i = 0; i < GetEnemies().Length; i++) {
                    if (GetEnemies()[i] != null)
                        targets.Add(GetEnemies()[i]);
                }

                for (int i = 0; i < GetAllies().Length; i++) {
                    if (GetAllies()[i] != null)
                        targets.Add(GetAllies()[i]);
                }

                break;

            case TargetType.ALL_TEAM:

                if (isEnemyHero) {

                    for (int i = 0; i < GetEnemies().Length; i++) {
                        if (GetEnemies()[i] != null)
                            targets.Add(GetEnemies()[i]);
                    }

                } else {

                    for (int i = 0; i < GetAllies().Length; i++) {
                        if (GetAllies()[i] != null)
                            targets.Add(GetAllies()[i]);
                    }

                }

                break;

            case TargetType.FRONT:

                if (isEnemyHero) {
                    
                    // FRONT maps a back slot to the front slot of its column: slot 4 gives index
                    // 1, and slot 1 stays 1.
                    int idx = slot > 2 ? slot - 3 : slot;
                    targets.Add(GetEnemies()[idx]);
                        
                }
                else {

                    int idx = slot > 2 ? slot - 3 : slot;
                    targets.Add(GetAllies()[idx]);
                }

                break;

            case TargetType.BACK:

                if (isEnemyHero) {
                    
                    // BACK maps a front slot to the one behind it, so slot 1 gives 4. Nothing is
                    // added if the array is too short.
                    int idx = slot < 3 ? slot + 3 : slot;

                    if(idx < GetEnemies().Length)
                            targets.Add(GetEnemies()[idx]);
                }
                else {

                    int idx = slot < 3 ? slot + 3 : slot;

                    if (idx < GetAllies().Length)
                        targets.Add(GetAllies()[idx]);
                }

                break;

            case TargetType.BACKROW:

                if (isEnemyHero) {
                    
                    for (int i = 3; i < GetEnemies().Length; i++) {
                        if (GetEnemies()[i] != null)
                            targets.Add(GetEnemies()[i]);
                    }
                }
                else {
                    
                    for (int i = 3; i < GetAllies().Length; i++) {
                        if (GetAllies()[i] != null)
                            targets.Add(GetAllies()[i]);
                    }
                }

                // An empty back row, or one with only dead heroes when they are ignored, falls back
                // to the living front row. That fallback always drops dead heroes, whatever the
                // caller asked for.
                if (targets.Count <= 0 || ignoreDeadCharacters && targets.TrueForAll(t => t.heroModel.isDead)) {
                    targets = InternalGetTarget(TargetType.FRONTROW, isEnemyHero, slot, true, isHuman);
                }

                break;

            case TargetType.RANDOM_FRONTROW:
                
                // The recursive call replaces the targets field with its own list, so targets and
                // frontTargets are the same list here. The pick is read before Clear, which leaves
                // only that slot. An empty front row leaves an empty result.
                List<Slot> frontTargets = InternalGetTarget(TargetType.FRONTROW, isEnemyHero, slot, ignoreDeadCharacters, isHuman);
                int frontIndex = UnityEngine.Random.Range(0, frontTargets.Count);
                
                if(frontTargets.Count>0){
				    Slot frontTarget = frontTargets[frontIndex];
				    targets.Clear();
				    targets.Add(frontTarget);
                }
				Debug.Log("Targets Size:" + targets.Count);
				break;

            case TargetType.RANDOM_BACKROW:
				// Falls back to the front row when the back row yields nothing. Random.Range(0, 0)
				// returns 0, but the index is used only when the list is non-empty.
				List<Slot> backTargets = InternalGetTarget(TargetType.BACKROW, isEnemyHero, slot, ignoreDeadCharacters, isHuman);
				if (backTargets.Count <= 0) {
					backTargets = InternalGetTarget(TargetType.FRONTROW, isEnemyHero, slot, ignoreDeadCharacters, isHuman);
				}
                int backIndex = UnityEngine.Random.Range(0, backTargets.Count);
                // A new list is needed because the recursive calls left targets pointing at a
                // candidate list. Adding to it directly would return every candidate plus the
                // pick.
                targets = new List<Slot>(1);

                if (backTargets.Count > 0) {
                    targets.Add(backTargets[backIndex]);
                }
                break;

            case TargetType.FRONTROW:

                if (isEnemyHero) {

                    // FRONTROW reads indexes 0 to 2 regardless of slot.
                    for (int i = 0; i < 3; i++){
                        if (GetEnemies()[i] != null)
                            targets.Add(GetEnemies()[i]);
                    }
                } else {

                    for (int i = 0; i < 3; i++){
                        if (GetAllies()[i] != null)
                            targets.Add(GetAllies()[i]);
                    }
                }
                break;


            case TargetType.FRONT_N_LEFT:

                if (isEnemyHero) {

                    // FRONT_N_LEFT: slot 0 gives only [0], while slot 2 gives [2, 1].
                    targets.Add(GetEnemies()[slot]);

                    if (slot - 1 >= 0) {
                        targets.Add(GetEnemies()[slot-1]);
                    }
                }
                else {

                    targets.Add(GetAllies()[slot]);

                    if (slot - 1 >= 0) {
                        targets.Add(GetAllies()[slot - 1]);
                    }
                }
                break;

            case TargetType.FRONT_N_RIGHT:

                if (isEnemyHero) {

                    // FRONT_N_RIGHT: slot 2 gives only [2], while slot 0 gives [0, 1].
                    targets.Add(GetEnemies()[slot]);

                    if (slot + 1 <= 2) {
                        targets.Add(GetEnemies()[slot+1]);
                    }
                }
                else {

                    targets.Add(GetAllies()[slot]);

                    if (slot + 1 <= 2) {
                        targets.Add(GetAllies()[slot + 1]);
                    }
                }
                break;

            case TargetType.RANDOM_ALL:

                // RANDOM_ALL ignores isEnemyHero. A coin flip picks a team, then any of its slots,
                // dead or alive, unless the filter below removes it.
                int randomNumber = UnityEngine.Random.Range(0, 2);

                if (randomNumber == 0) {
                    targets.Add(GetAllies()[UnityEngine.Random.Range(0, GetAllies().Length)]);
                }

                if (randomNumber == 1) {
                    targets.Add(GetEnemies()[UnityEngine.Random.Range(0, GetEnemies().Length)]);
                }
                break;

            case TargetType.RANDOM:

                // RANDOM draws only among living, non-null heroes of the chosen side, so the list
                // stays empty when all of them are dead.
                if (isEnemyHero) {

                    var enemies = new List<Slot>();
                    
                    foreach (Slot t in GetEnemies()) {
                        if(t != null && !t.heroModel.isDead) {
                            enemies.Add(t);
                        }
                    }

                    if(enemies.Count > 0) {
                        targets.Add(enemies[UnityEngine.Random.Range(0, enemies.Count)]);
                    }
                    
                } else {
                    var allies = new List<Slot>();

                    foreach (Slot t in GetAllies()) {
                        if (t != null && !t.heroModel.isDead) {
                            allies.Add(t);
                        }
                    }

                    if (allies.Count > 0) {
                        targets.Add(allies[UnityEngine.Random.Range(0, allies.Count)]);
                    }
                }
                break;

            case TargetType.SELF:

                if (isEnemyHero) {
                    targets.Add(GetEnemies()[slot]);
                }
                else {
                    targets.Add(GetAllies()[slot]);
                }

                break;

            // LINE returns the slot and its column partner: slot 1 gives [1, 4], and slot 5 gives
            // [5, 2].
            case TargetType.LINE:
                if (isEnemyHero) {
                    if (slot > 2) {
                        targets.Add(GetEnemies()[slot]);
                        targets.Add(GetEnemies()[slot - 3]);
                    } else {
                        targets.Add(GetEnemies()[slot]);
                        targets.Add(GetEnemies()[slot + 3]);
                    }
                }
                else {
                    if (slot > 2) {
                        targets.Add(GetAllies()[slot]);
                        targets.Add(GetAllies()[slot - 3]);
                    }
                    else {
                        targets.Add(GetAllies()[slot]);
                        targets.Add(GetAllies()[slot + 3]);
                    }
                }
                break;

        }

        // Runs after every case, fallbacks included, and removes null slots and slots whose hero
        // is dead. Removal happens in a second loop because a List cannot be changed while foreach
        // is enumerating it.
        if (ignoreDeadCharacters){
                var deadTargets= new List<Slot>();
                foreach(Slot target in targets){
                    if(target == null || target.heroController.heroModel.isDead){
                        deadTargets.Add(target);
                    }
                }

                foreach(Slot target in deadTargets){
                    targets.Remove(target);
                }
                
                targets.TrimExcess();
            }
        
        return targets;
    }
	/// <summary>
	/// Slot.Press sets this and Slot.ClearSwap clears it.
	/// </summary>
	public static Slot mouseDownSlot = null;
}
