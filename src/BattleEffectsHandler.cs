/*
 * Plays named visual effects on battle slots, sending them to every client through a Photon RPC
 * when connected, or calling the handler directly when offline. The static entry points reach one
 * scene instance, which is found lazily and cached. PreloadEffect fills a name-to-prefab cache
 * from Resources/Effects, and the RPC handler reads that cache. The handler works out the target
 * slot from the team and slot index, spawns the prefab under that slot, starts it with the side
 * type and adds it to the effects list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleEffectsHandler : Photon.MonoBehaviour{
    public List<GameObject> effects;
    Dictionary<string, GameObject> preloadedEffects = new Dictionary<string, GameObject>();

    static BattleEffectsHandler _instance = null;

    static BattleEffectsHandler Instance {
        get {
            if(_instance == null)
            {
                _instance = FindObjectOfType<BattleEffectsHandler>();
                if(_instance == null)
                {
                    Debug.LogError("Batte effect Instance is null");
                }
            }
            return _instance;
        }
    }

    public static void SendEffect(string effectName, int teamID, int slotID)
    {

        if (PhotonNetwork.connected)
        {
            // The sender's master flag travels with the call so that each receiver can mirror the
            // team side.
            Instance.photonView.RPC("RPCShowVisualEffect", PhotonTargets.All, effectName, teamID, slotID, PhotonNetwork.isMasterClient);
        }
        else
        {
            Instance.RPCShowVisualEffect(effectName, teamID, slotID, PhotonNetwork.isMasterClient);
        }
    }

    public static void PreloadEffect(string effectName)
    {
        Instance.PreloadEffectInternal(effectName);
    }

    void PreloadEffectInternal(string effectName)
    {
        GameObject preloadedEffect = null;

        // A name is cached once, even when loading failed and null was stored, so later preloads
        // of that name are skipped.
        if (!preloadedEffects.ContainsKey(effectName))
        {
            preloadedEffect = Resources.Load("Effects/" + effectName, typeof(GameObject)) as GameObject;
            preloadedEffects.Add(effectName, preloadedEffect);
        }
    }

    //remote call for play effect
    [PunRPC]
    void RPCShowVisualEffect(string effectName, int teamID, int slotID, bool isMaster)
    {
        GameObject vEffect = null;

        Slot targetSlot;
        int slotType = 0;
        //true is for new rpc call, false for legacy implementation
        if (isMaster == PhotonNetwork.isMasterClient)
        {
            if (teamID == 1)
            {
                targetSlot = GetSlotAt(TargetManager.GetAllies(), slotID);
                slotType = 0;
            }
            else
            {
                targetSlot = GetSlotAt(TargetManager.GetEnemies(), slotID);
                slotType = 1;
            }
        }
        else
        {
            if (teamID == 1)
            {
                targetSlot = GetSlotAt(TargetManager.GetEnemies(), slotID);
                slotType = 1;
            }
            else
            {
                targetSlot = GetSlotAt(TargetManager.GetAllies(), slotID);
                slotType = 0;
            }
        }

        if (targetSlot == null || string.IsNullOrEmpty(effectName))
        {
            Debug.LogWarningFormat("Visual effect {0} has no valid target slot {1}", effectName, slotID);
            return;
        }

        //load vEffect
        if (!preloadedEffects.ContainsKey(effectName))
        {
            vEffect = Resources.Load("Effects/" + effectName) as GameObject;
            preloadedEffects.Add(effectName, vEffect);
        }
        // When the name was already cached, vEffect is still null at this point and is filled from
        // the cache.
        if (vEffect == null)
        {
            preloadedEffects.TryGetValue(effectName, out vEffect);
        }
        if (vEffect == null || vEffect.GetComponent<VisualEffect>() == null)
        {
            Debug.LogWarningFormat("Visual effect {0} could not be loaded", effectName);
            return;
        }
        GameObject spawnedEffect = GameObject.Instantiate(vEffect, targetSlot.transform, false);
        spawnedEffect.GetComponent<VisualEffect>().StartEffect(slotType);

        effects.Add(spawnedEffect);
    }

    private static Slot GetSlotAt(IList<Slot> slots, int index)
    {
        // An index outside the list gives null, so the caller logs a warning instead of throwing.
        if (slots == null || index < 0 || index >= slots.Count)
            return null;
        return slots[index];
    }
}
