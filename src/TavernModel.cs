/*
 * Keeps the tavern's data: the grid's card objects, the cached heroes the player doesn't own, and
 * the save of the chosen team. SaveHeroesData sends the surfaces' player hero indexes, in surface
 * order, with the faction to GameSparks as a CHANGE_TEAM event. It then reloads local hero data
 * from the reply and either changes scene or calls back.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using com.dod.standards;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class TavernModel : TavernElement
{
    [SerializeField] private HeroDescriptionHandler heroDescription;

    private List<GameObject> heroesList = new List<GameObject>();

    #region Properties
    public HeroDescriptionHandler HeroDescription
    {
        get
        {
            return heroDescription;
        }
    }

    public List<GameObject> HeroesList
    {
        get { return heroesList; }
        set { heroesList = value; }
    }

    /// <summary>
    /// Recomputed on every enumeration: yields each cached, unblocked hero ID that is absent from
    /// the player's heroes.
    /// </summary>
    public IEnumerable<int> NotOwnedHeroes
    {
        get
        {

            var heroesID = LocalGameData.HeroData.AllHeroes.Select(x => x.HeroID).ToArray();
            foreach (var item in CachedResources.GetCachedHeroes())
            {
                if (item.Value.isBlocked)
                    continue;

                if (!heroesID.Contains(item.Key))
                    yield return item.Key;
            }

        }
    }
    #endregion

    #region Methods
    public void SaveHeroesData(Faction faction, bool canChangeScene, Action<Faction> callback = null)
    {
        Modals.ShowLoadingPopup();
        // The faction choice is tracked only when it differs from the stored one.
        if (LocalGameData.HeroData.ChosenFaction != faction) {
            com.zaltelio.standards.Singleton<AnalyticsController>.Instance.TrackSelectFaction(faction);
        }

        var indexes = manager.controller.Surfaces.Select(x => x.PlayerHeroIndex).ToArray();
        new LogEventRequest().SetEventKey("CHANGE_TEAM").SetEventAttribute("selected", new List<int>(indexes)).SetEventAttribute("faction", faction.ToString()).Send((response) => {
            if (response.HasErrors) {
                // On an error, the warning's callback still leaves the scene, just as a success
                // with canChangeScene does.
                Modals.ShowWarning(ChangeScene, LangKeys.SomethingWrong, LangKeys.Ok);
            } else {
                LocalGameData.HeroData.FromGSData("data", response.ScriptData);
                if (canChangeScene) {
                    ChangeScene();
                } else {
                    if (callback != null) {
                        callback(faction);
                    }
                }
            }
        });    
    }

    void ChangeScene()
    {
        // The arena return flag is used once: it is cleared before Gameplay loads. Otherwise
        // MainScreen loads.
        if (SceneLoader.I.CanReturnToArena)
        {
            SceneLoader.I.CanReturnToArena = false;
            SceneLoader.Load("Gameplay");
        }
        else
        {
            SceneLoader.Load("MainScreen");
        }
    }
    #endregion
}
