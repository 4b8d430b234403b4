/*
 * Connects to Photon once auto-connect is on, then joins the lobby automatically. On a first play
 * with tutorial part 4 or lower, it creates a closed one-player tutorial room. Update tries to
 * connect only once per disconnect: ConnectInUpdate is cleared before the call and set again by
 * OnDisconnectedFromPhoton.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonConnection : Photon.MonoBehaviour
{
    private bool hasCreatedTutorial;
    public bool AutoConnect = true;
    private bool ConnectInUpdate = true;

    public virtual void Start()
    {
        // Joining the lobby automatically is what makes Photon call OnJoinedLobby after
        // connecting.
        PhotonNetwork.autoJoinLobby = true;
    }

    public virtual void Update()
    {
        if (this.ConnectInUpdate && this.AutoConnect && !PhotonNetwork.connected)
        {
            Debug.Log("ConnectAndJoinRandom.Update() - Let's connect to the Photon Master Server. Calling: PhotonNetwork.ConnectUsingSettings();");

            this.ConnectInUpdate = false;
            // The game version string is BatlURL.photonGameVersion followed by ".BATL".
            PhotonNetwork.ConnectUsingSettings(BatlURL.photonGameVersion + ".BATL");
        }
    }

    /// <summary>
    /// hasCreatedTutorial allows one tutorial room per component lifetime, and nothing happens
    /// outside the lobby.
    /// </summary>
    public void CreateTutorialRoom()
    {
        if (hasCreatedTutorial)
            return;

        if (!PhotonNetwork.insideLobby)
            return;

        Debug.LogWarning("CREATE TUTORIAL ROOM");

        hasCreatedTutorial = true;

        // A null room name lets the server pick one. One seat and IsOpen false keep anyone else
        // out.
        RoomOptions roomOptions = new RoomOptions() {MaxPlayers = 1, IsOpen = false};


        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    /// <summary>
    /// There is no once-only guard here, so each call in the lobby creates another room.
    /// </summary>
    public void CreateSinglePlayerRoom()
    {
        if (!PhotonNetwork.insideLobby)
            return;

        Debug.LogWarning("CREATE SINGLE PLAYER ROOM");

        RoomOptions roomOptions = new RoomOptions() {MaxPlayers = 1, IsOpen = false};

        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    public virtual void OnJoinedLobby()
    {
        if (LocalGameData.GeneralData.FirstPlay && (LocalSaveData.TutorialData.TutorialPart <= 4)) 
        {
            if (AutoConnect)
                CreateTutorialRoom();

            // This log runs even when AutoConnect is false and no room was created.
            Debug.LogWarning("Tutorial Room Created");
        }
    }

    public virtual void OnDisconnectedFromPhoton()
    {
        this.ConnectInUpdate = true;
    }
}
