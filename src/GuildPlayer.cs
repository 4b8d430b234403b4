/*
 * Represents one participant at the card table, either a human or a player driven by an IAModel.
 * Photon creates it, and OnPhotonInstantiate records whether the local client owns it.
 * OnlinePlayerAllocation then sends a buffered AllocatePlayer RPC, so every client's copy gets its
 * name, faction, user ID and ranking and registers with TableController. SetHeroes later runs
 * RpcSetHeroes, which names the two table players, fills heroList if it is empty and spawns one
 * HeroView per hero on the owning side. For a non-human player, SetupAsIA must come before
 * allocation and hero setup, because both read iaModel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon;
using UnityEngine;
using Random = UnityEngine.Random;

public class GuildPlayer : Photon.MonoBehaviour
{
    public string UserID;

    public Hero[] heroList;
    public bool isMaster = false;
    int testIndex = 0;

    public string playerName = "playername";
    bool IsLocal = false;
    public bool isMine;
    public Faction faction;

    public bool IsHuman = true;

    public int PhotonID;

    TableController tableController;

    public int rankingValue;

    private IAModel iaModel;
    
    private void Awake()
    {
        tableController = FindObjectOfType<TableController>();
    }

    /// <summary>
    /// Sets a fixed PhotonID of 2 and clears IsHuman and isMine. It keeps the model for
    /// OnlinePlayerAllocation and InstantiateHeroes, closes the room to new joiners and flags the
    /// table as having an IA opponent. It relies on Awake having already set tableController.
    /// </summary>
    public void SetupAsIA(IAModel model)
    {
        PhotonID = 2;
        IsHuman = false;
        isMine = false;
        this.iaModel = model;
        
        if(PhotonNetwork.room != null)
            PhotonNetwork.room.IsOpen = false;
        tableController.IAOpponent = true;

    }

    /// <summary>
    /// Photon calls this on every client that creates the object, but only the owning copy goes
    /// further. If nobody else is connected, the sender becomes master client. The sender's
    /// TagObject then points back to this GameObject.
    /// </summary>
    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        isMine = base.photonView.isMine;

        if (base.photonView.isMine == false)
            return;

        if (PhotonNetwork.otherPlayers.Length == 0)
            PhotonNetwork.SetMasterClient(info.sender);

        info.sender.TagObject = this.gameObject;
    }

    /// <summary>
    /// The default tableSlot of -1 is passed unchanged to TableController.AddPlayer. Because of
    /// AllBuffered, clients that join later still receive the allocation.
    /// </summary>
    public void OnlinePlayerAllocation(int tableSlot = -1)
    {
        var userID = LocalGameData.GeneralData.UserID;

        if (!IsHuman)
        {
            userID = "IA Player";
            // The int overload of Random.Range excludes its maximum, so Range(0, Length) always
            // gives a valid index into playerName. Both branches send the local RankingData value
            // as the ranking.
            this.photonView.RPC("AllocatePlayer", PhotonTargets.AllBuffered,
                tableSlot, 
                iaModel.playerName[Random.Range(0,iaModel.playerName.Length)], 
                iaModel.configuration[iaModel.randomConfiguration].faction, 
                userID, 
                LocalGameData.RankingData.Ranking);
            return;
        }

        this.photonView.RPC("AllocatePlayer", PhotonTargets.AllBuffered,
            tableSlot, 
            LocalGameData.PersonalData.PlayerName, 
            LocalGameData.HeroData.ChosenFaction,
            userID,
            LocalGameData.RankingData.Ranking);

    }

    /// <summary>
    /// Runs on every client. Name and faction are set before AddPlayer so the table sees them;
    /// UserID and rankingValue are set afterwards.
    /// </summary>
    [PunRPC]
    protected void AllocatePlayer(int tableSlot, string playerName, Faction faction, string userID, int ranking)
    {
        this.playerName = playerName;
        this.faction = faction;

        tableController.AddPlayer(this, tableSlot);
        this.UserID = userID;
        rankingValue = ranking;
    }
    
    /// <summary>
    /// A non-null override replaces the list and stops there. Otherwise, a human gets a new Hero
    /// carrying only HeroID for each selected index into AllHeroes, and a non-human copies heroTeam
    /// from the IAModel found in the scene.
    /// </summary>
    public void SetHeroList(Hero[] overrideList = null)
    {
        if (overrideList != null)
        {
            heroList = overrideList;
            return;
        }

        if(IsHuman)
            heroList = LocalGameData.HeroData.SelectedIndexes
                .Select(x => new Hero
                {
                    HeroID = LocalGameData.HeroData.AllHeroes[x].HeroID
                }).ToArray();
        else
            heroList =FindObjectOfType<IAModel>().heroTeam.ToArray();
    }

    /// <summary>
    /// Looks up tableController again if it is null. It closes the room and marks T1Player as
    /// master and T2Player as not, so both table players must already be registered.
    /// </summary>
    protected void SetAsServer()
    {
        if(tableController == null)
            tableController = FindObjectOfType<TableController>();
        
        if(PhotonNetwork.room != null)
            PhotonNetwork.room.IsOpen = false;

        tableController.T1Player.gameObject.name = "Master Player";
        tableController.T2Player.gameObject.name = "Slave Player";
        tableController.T1Player.isMaster = true;
        tableController.T2Player.isMaster = false;
    }

    public void SetHeroes()
    {
        // A human's call goes to All clients without buffering; a non-human player runs it only
        // locally.
        if (IsHuman)
            photonView.RPC("RpcSetHeroes", PhotonTargets.All);
        else
            RpcSetHeroes();
    }

    [PunRPC]
    public void RpcSetHeroes()
    {
        SetAsServer();
        // Only an empty list is rebuilt, so a list already set, for example through an override,
        // is kept.
        if(heroList.Length <= 0)
            SetHeroList();
        InstantiateHeroes();
    }

    public void InstantiateHeroes()
    {
        // Spawning happens only on the owning client of a human, or wherever the non-human player
        // runs. PhotonNetwork.Instantiate already copies the object to the other clients.
        if (isMine || !IsHuman)
        {
            for (int i = 0; i < heroList.Length; i++)
            {
                // Inside a room the hero view is created over the network; without a room it is
                // loaded from Resources and instantiated locally.
                var instance = PhotonNetwork.room != null ? PhotonNetwork.Instantiate("HeroView", new Vector3(0f, 0f, 0f), Quaternion.identity, 0) : Instantiate(Resources.Load("HeroView", typeof (GameObject))) as GameObject;

                HeroModel model = instance.GetComponent<HeroModel>();
                HeroController controller = instance.GetComponent<HeroController>();

                model.heroID = heroList[i].HeroID;

                model.SlotID = i;

                if (!IsHuman)
                {
                    model.Level = iaModel.IAHeroLevel;
                }
                
                // Each hero is finished in its own coroutine, using its list index as the slot.
                StartCoroutine(SetModels(model, controller, i));
            }
        }
    }

    /// <summary>
    /// isHuman is set right away, but slot placement, model setup, appearance and the life bar all
    /// wait 0.2 seconds.
    /// </summary>
    private IEnumerator SetModels(HeroModel model, HeroController controller, int slotIndex)
    {
        model.isHuman = IsHuman;
        yield return new WaitForSeconds(.2f);
        controller.SetHeroToSlot(slotIndex, true);
        // The level from the local hero data is taken only for the human's heroes; computer heroes
        // keep the Level set beforehand.
        model.SetHeroModel(heroList[slotIndex].HeroID, LocalGameData.HeroData.GetCurrentLevel(heroList[slotIndex].HeroID));
        controller.HeroAppearence();
        model.slot.UpdateLifeBar();


    }
}
