/*
 * Drives the ranked matchmaking screen over Photon. On Start it connects or joins the lobby,
 * enables the fight button once in the lobby, and on fight asks RankedMatchMaking to find a room.
 * Once in a room it spawns the local networked GuildPlayer and runs coroutines for rotating wait
 * texts, an AI countdown that closes the room and spawns an AI opponent when no one joins in time,
 * and a periodic connection check. A second player joining, or the match FSM's pre-match event,
 * closes the screen. The waitingInRoom flag ends both waiting loops, and leaving the room reloads
 * the gameplay scene unless ads or a single-player match hold it back.
 */
using UnityEngine;
using System.Collections;
using Photon;

public class SimpleMatchMaker : PunBehaviour {

	#region Public Fields
	public bool IsTutorialMatch { get; set; }

	/// <summary>
	/// Not set in this class; while true, regaining focus, connection-failure callbacks, the
	/// periodic check and the left-room reload are all ignored.
	/// </summary>
	public bool IsWatchingAds { get; set; }

	/// <summary>
	/// True from the fight click until Disconnect.
	/// </summary>
	public bool IsJoiningRoom { get; private set; }

    #endregion

    #region MonoBehaviour CallBacks
    private void Start() {
        // With autoJoinLobby on, Photon joins the default lobby after connecting, which raises
        // OnJoinedLobby.
        PhotonNetwork.autoJoinLobby = true;
        Debug.LogFormat("PhotonNetwork.connected: {0}", PhotonNetwork.connected);
        // An existing connection goes straight to joining the lobby, no network shows the failure
        // modal, and otherwise it connects with a game version built from
        // BatlURL.photonGameVersion, so only clients with the same version string are matched.
        if (PhotonNetwork.connected)
            photonRankedMatchmaking.InitJoinLobby();
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            this.ConnectionFailed();
        }
        else {
            Debug.Log("PhotonNetwork.ConnectUsingSettings");
            PhotonNetwork.ConnectUsingSettings(BatlURL.photonGameVersion + ".BATL");
        }

        // If StartSinglePlayerMatch ran before Start, the panel stays hidden.
        if (!joinedSinglePlayerRoom)
            matchmakingPanel.SetActive(true);
        
		// CloseMatchMakingScreen removes itself when it runs, so it runs once per subscription;
		// ShowOpponentInfos stays subscribed.
		this.matchFSM.onPreMatch += CloseMatchMakingScreen;
		this.matchFSM.onStartMatch += ShowOpponentInfos;

        // The chosen faction's enum value indexes both the sprite names and the colors, so each
        // array needs an entry for every faction.
        this.factionIcon.spriteName = BatlURL.factionSpriteNames[(int)LocalGameData.HeroData.ChosenFaction];
        this.factionColorSprite.color = this.factionColors[(int)LocalGameData.HeroData.ChosenFaction];
        this.timeCount = this.timeToFindOponent;
    }
    #endregion

    #region Public Methods
	void OnApplicationFocus (bool hasFocus)
	{
        // has joined and disconnected
		if (hasFocus && !this.IsWatchingAds && !PhotonNetwork.connected)
			this.OnLeftRoom ();
	}

	// called by onclick in fight button in matchmaker
	public void JoinRoom()
	{
		// The popup cannot be closed and its cancel button, which calls Disconnect, stays hidden
		// until WaitingConnection shows it after five seconds, or reloads the scene if there is no
		// connection by then.
		IsJoiningRoom = true;
		photonRankedMatchmaking.FindMatch();

		popup.gameObject.SetActive (true);
		popup.CanBlockClose = true;
		popup.Warning (Disconnect, Localization.Get("match_connect"), Localization.Get("match_cancel"));
		popup.ToggleButton (false);

		SoundManager.Instance.PlaySound (this.lookingForMatchSFX, 1f);

		StartCoroutine(WaitingConnection());
	}

	// called by onclick in close button in matchmaker
	public void ReturnToMatchmaking ()
	{
		matchmakingPanel.gameObject.SetActive (true);
		// Fades the panel to full opacity over one second before the disconnect.
		TweenAlpha.Begin (matchmakingPanel, 1, 1, 0 );
		this.Disconnect ();
	}

	// called by onclick in Cancel button on popup and ReturnTOMatchmaking, scenegameplay
	public void Disconnect()
	{
		// hasCancelledMatch makes OnLeftRoom reload the scene directly, even during ads or a
		// single-player match, and clearing waitingInRoom ends the text and AI loops at their next
		// check.
		this.IsJoiningRoom = false;
		this.waitingInRoom = false;
		this.hasCancelledMatch = true;
		this.timeCount = timeToFindOponent;

		popup.gameObject.SetActive (false);

		tableController.CancelMatch ();
		photonRankedMatchmaking.AbortMatchMaking ();

		// Networked player objects are not cleaned up automatically (autoCleanUpPlayerObjects is
		// off in OnJoinedLobby), so every GuildPlayer is destroyed here.
		foreach (GuildPlayer g in FindObjectsOfType<GuildPlayer>())
		{
			Destroy (g.gameObject);
		}

		UIUtils.SetButtonChildrenStates (fightButton, false, false);

		// Photon raises OnLeftRoom only when a room is actually left, so outside a room it is
		// called directly to keep the reload.
		if (PhotonNetwork.inRoom)
			PhotonNetwork.LeaveRoom (false);
		else
			this.OnLeftRoom ();
	}
	#endregion

	#region PunBehaviour CallBacks
	public override void OnJoinedLobby()
	{
        Debug.LogFormat("<color=green>SimpleMatchMaker.OnJoinedLobby: {0}</color>", PhotonNetwork.lobby == null? "LOBBY IS NULL" : PhotonNetwork.lobby.Name);
		// With no lobby set, RankedMatchMaking is asked to join one again.
		if (PhotonNetwork.lobby == null)
		{
			photonRankedMatchmaking.InitJoinLobby();
		}
		
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		
		// The fight button becomes usable only once the lobby has been joined.
		UIUtils.SetButtonChildrenStates (fightButton, true, false);
	}
	
	public override void OnJoinedRoom()
	{
		waitingInRoom = true;
		tableController.gameMode = GameMode.RANKED;

        // Random.Range with int bounds excludes the maximum, so the key suffix runs from 1 to 8.
        popup.Warning (Disconnect, Localization.Get ("matchmaking_" + UnityEngine.Random.Range (1, 9)), Localization.Get ("match_cancel"));
        popup.ToggleButton (true);

		GameObject guildPlayer = PhotonNetwork.Instantiate ("GuildPlayer", Vector3.zero, Quaternion.identity, 0);
		guildPlayer.GetComponent<GuildPlayer> ().OnlinePlayerAllocation (-1);

		// The text and AI loops stop when waitingInRoom turns false; ConnectionCheck loops for as
		// long as this component runs coroutines.
		StartCoroutine(TextCountDown());
		StartCoroutine(IACountdown());
		StartCoroutine(ConnectionCheck());
	}

	public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
	{
		// Closing the screen clears waitingInRoom, so the AI countdown no longer spawns an AI
		// opponent.
		this.CloseMatchMakingScreen ();
	}
	
	public override void OnLeftRoom()
	{
		Debug.Log("<color=red>SimpleMatchMaker.OnLeftRoom()</color>");
		// A cancelled match loads the scene through SceneManager directly; otherwise SceneLoader
		// is used, and only when neither ads nor a single-player match is active.
		if (this.hasCancelledMatch)
			UnityEngine.SceneManagement.SceneManager.LoadScene (SceneLoader.sceneGameplay);
		else if (!this.IsWatchingAds && !this.joinedSinglePlayerRoom && !this.hasCancelledMatch) {
			SceneLoader.Load (SceneLoader.sceneGameplay);
		}
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
		Debug.Log("SimpleMatchMaker.OnConnectionFail");
		if (this.IsWatchingAds)
			return;	

		ConnectionFailed ();
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
        Debug.Log(cause.ToString ());
		if (this.IsWatchingAds)
			return;	
		
		ConnectionFailed ();
	}

	public override void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer)
	{
		
	}

	private void ConnectionFailed()
	{
		Modals.ShowWarning (() => {
			SceneLoader.Load(SceneLoader.sceneGameplay);
		}, LangKeys.NoConnection, LangKeys.Ok);

		// Reads currentPopupModal right after ShowWarning, so it relies on this warning having
		// become the current modal.
		Modals.Instance.currentPopupModal.CanBlockClose = true;
	}
	#endregion

    #region VFX
	
	private void ShowOpponentInfos()
	{
		// The opponent is whichever table player is not ours: if T2 is mine, T1 is shown.
		GuildPlayer oponent = this.tableController.T2Player.isMine ? this.tableController.T1Player : tableController.T2Player;

		this.playerName.text = oponent.playerName;

		foreach (GameObject ranking in rankings)
		{
			ranking.SetActive(false);
		}

		int rankingValue = oponent.rankingValue;
		// Integer division gives 23 → 4, and an index past the array falls back to the last badge:
		// with 11 badges, rank 60 gives 12 and shows badge 10.
		int rankingIndex = Mathf.FloorToInt(rankingValue / 5);

		if (rankingIndex < rankings.Length)
		{
			rankings[rankingIndex].SetActive (true);
			rankings [rankingIndex].GetComponentInChildren<UILabel> ().text = oponent.rankingValue.ToString();
		} else
		{
			rankings[rankings.Length - 1].SetActive (true);
			rankings [rankings.Length - 1].GetComponentInChildren<UILabel> ().text = oponent.rankingValue.ToString();
		}
	}
	
	private void CloseMatchMakingScreen()
	{
		this.matchFSM.onPreMatch -= CloseMatchMakingScreen;
		
		this.waitingInRoom = false;
		
		board.SetActive (true);

		popup.SetTexts (Localization.Get ("matchmaking_found"), Localization.Get ("match_cancel"));
		popup.ToggleButton (false);

		// A match was found, so the matchmaking search is stopped.
		photonRankedMatchmaking.AbortMatchMaking ();

		StartCoroutine (DisableMatchMakerRoutine ());
	}

	IEnumerator DisableMatchMakerRoutine ()
	{
		// Realtime waits ignore Time.timeScale: the found text shows for 1.5 seconds, then the
		// popup closes and the panel fades out over one second before it is deactivated.
		yield return new WaitForSecondsRealtime (1.5f);

		popup.gameObject.SetActive (false);

		TweenAlpha.Begin (this.matchmakingPanel, 1, 0, 0);

		yield return new WaitForSecondsRealtime (1.0f);
		matchmakingPanel.gameObject.SetActive (false);
	}

	IEnumerator TextCountDown()
	{
		while(this.waitingInRoom)
		{
            popup.SetBodyText (Localization.Get ("matchmaking_" + UnityEngine.Random.Range (1, 9)));

            yield return new WaitForSecondsRealtime(3);
		}
	}
	
	IEnumerator IACountdown()
	{
		// The check comes before each one-second wait, so with the default of 12 the AI starts
		// about 12 seconds after the room is joined, provided waitingInRoom stays true.
		while(this.waitingInRoom)
		{
			if (timeCount <= 0)
			{
				this.waitingInRoom = false;
				if (PhotonNetwork.room != null)
				{
					// Closing the room stops other players from joining once the AI has taken the
					// seat.
					PhotonNetwork.room.IsOpen = false;
                    
				}
				this.StartIA ();
				timeCount = timeToFindOponent;
				yield break;
			}

			yield return new WaitForSecondsRealtime(1);
			timeCount--;
		}
	}
	
	public void StartIA()
	{
		// Needs PhotonNetwork.room to be set, and does nothing if another player is already in it.
		if (PhotonNetwork.room.PlayerCount > 1)
			return;

		int rkValue = LocalGameData.RankingData.Ranking;

		GameObject IA = null;

        // The ranges do not overlap: 6 and below Very Easy, 7–9 Easy, 10–30 Medium, above 30 Hard,
        // so any rank picks exactly one prefab; rank 10, for example, gets Medium.
        if (rkValue <= 6)
		{
            IA = Instantiate(Resources.Load("IA_Player_VeryEasy", typeof(GameObject))) as GameObject;
		} 

        if (rkValue > 6 && rkValue < 10)
        {
            IA = Instantiate(Resources.Load("IA_Player_Easy", typeof(GameObject))) as GameObject;
        }

        if (rkValue >= 10 && rkValue <= 30)
        {
            IA = Instantiate(Resources.Load("IA_Player_Medium", typeof(GameObject))) as GameObject;
        }

        if (rkValue > 30)
        {
            IA = Instantiate(Resources.Load("IA_Player_Hard", typeof(GameObject))) as GameObject;
        }

        // The AI object is placed far from the visible area.
        IA.transform.position = new Vector3(0, 10000, 10000);
        waitingInRoom = false;
    }

	public void StartTutorialIA()
	{
        // Unlike OnJoinedRoom, this starts no countdown or connection-check coroutine.
        tableController.gameMode = GameMode.TRAINING;
        popup.ToggleButton (true);

        GameObject guildPlayer = PhotonNetwork.Instantiate ("GuildPlayer", new Vector3 (0, 0, 0), Quaternion.identity, 0);
        guildPlayer.GetComponent<GuildPlayer> ().OnlinePlayerAllocation (-1);

		Debug.Log("Starting Tutorial IA");
		GameObject IA = Instantiate(Resources.Load("IA_Player_Tutorial", typeof(GameObject))) as GameObject;
		IA.transform.position = new Vector3(0, 10000, 10000);
		waitingInRoom = false;
	}

	public void StartSinglePlayerMatch(string IAGroup)
	{
		// joinedSinglePlayerRoom stops OnLeftRoom from reloading unless the match was cancelled;
		// IAGroup is the Resources path of the AI prefab.
		this.joinedSinglePlayerRoom = true;
		tableController.gameMode = GameMode.TRAINING;
		tableController.IsSinglePlayerMatch = true;
        
        popup.ToggleButton (true);

        GameObject guildPlayer = PhotonNetwork.Instantiate ("GuildPlayer", new Vector3(0, 0, 0), Quaternion.identity, 0);
        guildPlayer.GetComponent<GuildPlayer> ().OnlinePlayerAllocation (-1);

        Debug.Log("Starting Event: " + IAGroup);
		GameObject IA = Instantiate(Resources.Load(IAGroup, typeof(GameObject))) as GameObject;
		IA.transform.position = new Vector3(0, 10000, 10000);
		waitingInRoom = false;
	}
	
	private IEnumerator WaitingConnection()
	{
		// Uses scaled time, unlike the realtime waits in the other waiting coroutines.
		yield return new WaitForSeconds(5);
		if (PhotonNetwork.connected)
		{
			popup.ToggleButton (true);
		} else {
			SceneLoader.Load (SceneLoader.sceneGameplay);
		}
	}

	IEnumerator ConnectionCheck()
	{
		while(true)
		{
			// Every five scaled seconds, a lost Photon connection or no network shows the failure
			// modal unless ads are playing.
			yield return new WaitForSeconds(5.0f);
            if (!IsWatchingAds)
            {
                if (!PhotonNetwork.connected || Application.internetReachability == NetworkReachability.NotReachable)
                    ConnectionFailed();
            }
		}
	}

	#endregion

    #region Variables
	[SerializeField] bool AutoConnect = false;
    /// <summary>
    /// Seconds before an AI opponent replaces a human one; timeCount is reset to this value.
    /// </summary>
    [SerializeField] int timeToFindOponent = 12;

    [SerializeField] TableController tableController;
	[SerializeField] MatchFSM matchFSM;
	[SerializeField] RankedMatchMaking photonRankedMatchmaking;
	[SerializeField] VictoryShowdown victoryShowdown;

	[SerializeField] GameObject board;
	[SerializeField] GameObject matchmakingPanel;
	[SerializeField] PopupModal popup;
	[SerializeField] UIButton fightButton;
	[SerializeField] AudioClip lookingForMatchSFX;

	[SerializeField] UILabel playerName;
	[SerializeField] GameObject[] rankings;

	private string gameMatchName = "rankedMatch";
	private int timeCount = 0;
	/// <summary>
	/// Shared stop flag for TextCountDown and IACountdown, cleared on cancel, a match being found,
	/// or an AI start.
	/// </summary>
	private bool waitingInRoom = false;
	private bool joinedSinglePlayerRoom = false;
	private bool hasCancelledMatch = false;

    [SerializeField] UISprite factionIcon;
    [SerializeField] UISprite factionColorSprite;
    [SerializeField] Color[] factionColors;
    #endregion
}
