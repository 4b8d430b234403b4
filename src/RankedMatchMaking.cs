/*
 * Finds ranked Photon matches through an SQL lobby by widening a ranking window step by step. Each
 * search computes a rating from the player's ranking plus doubled average hero and deck levels. It
 * then tries to join a random two-player room whose lobby property C0 falls inside the current
 * window. Failed joins are counted, retried, and move on to the next range from metadata; once
 * every range has failed, the player creates their own room tagged with the rating. Players with
 * ranking 2 or less skip matching and create a one-player room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks;
using Photon;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;

public class RankedMatchMaking : PunBehaviour {


	[SerializeField] private SimpleMatchMaker simpleMatchMaker;

	/// <summary>
	/// sameRangeTry counts failed joins in the current range, and rangeIndex selects the entry of
	/// rankRange. Both persist between attempts.
	/// </summary>
	private int sameRangeTry, rangeIndex, rankingValue;
    private TypedLobby sqlLobby;
    /// <summary>
    /// Each entry gives offsets added to the rating: x is the lower bound and y the upper bound of
    /// the window.
    /// </summary>
    private Vector2[] rankRange;

    [SerializeField] private float tryDelay = 0.25f;
    [SerializeField] private int numberOfTriesInSameRange = 2;

    private void Start()
    {
        rankRange = LocalGameData.MetaData.RankRange;
    }

    public void InitJoinLobby()
    {
        // Must run before FindMatch, because the search waits until PhotonNetwork.lobby is this
        // same object.
        sqlLobby = new TypedLobby("rankedLobby", LobbyType.SqlLobby);
        PhotonNetwork.JoinLobby(sqlLobby);
    }

    public void FindMatch()
    {
        StartCoroutine(FindRankedMatch());
    }

    private IEnumerator FindRankedMatch()
    {
        // Only the very first attempt, with both counters at zero, runs without the tryDelay
        // pause.
        if (sameRangeTry != 0 || rangeIndex != 0)
        {
            yield return new WaitForSeconds(tryDelay);
        }

        // For example, ranking 100 with hero average 3.4 and deck average 2.25 gives 100 +
        // floor(6.8) + floor(4.5) = 110. With a range of (-10, 10), the query becomes "C0 BETWEEN
        // 100 AND 120".
        rankingValue = LocalGameData.RankingData.Ranking
            + Mathf.FloorToInt(LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel() * 2f)
            + Mathf.FloorToInt(LocalGameData.DeckData.GetCurrentDeckAverageLevel() * 2f);

        int minRank = rankingValue + (int)rankRange[rangeIndex].x;
        int maxRank = rankingValue + (int)rankRange[rangeIndex].y;

        string query = string.Format("C0 BETWEEN {0} AND {1}", minRank.ToString(), maxRank.ToString());

        Debug.Log(rankingValue + " " + (LocalGameData.HeroData.GetCurrentHeroTeamAverageLevel() * 2f) + " " + (LocalGameData.DeckData.GetCurrentDeckAverageLevel() * 2f) + " " + rankRange[rangeIndex]);

        // Checks for the same lobby object, not an equal one, and reassigns it every 0.2 s until
        // it matches.
        while (!ReferenceEquals(PhotonNetwork.lobby, sqlLobby))
        {
            Debug.Log("<color=orange>Lobby is not sqlLobby - setting it</color>");
            yield return new WaitForSeconds(0.2f);
            PhotonNetwork.lobby = sqlLobby;
        }

        if (LocalGameData.RankingData.Ranking > 2)
        {
            // Asks for a two-player room in the SQL lobby filtered by the window query; failure
            // arrives in OnPhotonRandomJoinFailed.
            PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.RandomMatching, sqlLobby, query, null);
        }
        else
        {
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 1;
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", LocalGameData.RankingData.Ranking } };
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "C0" };
            // The room name is a fixed prefix, the guild name and a random number from 0 to 99998.
            PhotonNetwork.CreateRoom("Tutorial_" + LocalGameData.PersonalData.GuildName + UnityEngine.Random.Range(0, 99999).ToString(), roomOptions, PhotonNetwork.lobby);
        }

        Debug.Log("Trying to find: " + query);
    }

    public void AbortMatchMaking()
    {
        // Only the range index is reset; sameRangeTry keeps its count.
        rangeIndex = 0;
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        sameRangeTry++;
        // With numberOfTriesInSameRange 2, the counter reaches 3 on the third failure, so each
        // range gets three join attempts before rangeIndex moves on.
        if (sameRangeTry > numberOfTriesInSameRange)
        {
            rangeIndex++;
            sameRangeTry = 0;
        }

        // Once every range has failed, the player hosts a two-player room whose C0 is the last
        // computed rating, so other searches can find it.
        if (rangeIndex >= rankRange.Length)
        {
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 2;
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", rankingValue } };
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "C0" };
            PhotonNetwork.CreateRoom("Ranked_" + LocalGameData.PersonalData.GuildName + UnityEngine.Random.Range(0, 99999).ToString(), roomOptions, PhotonNetwork.lobby);
        }
        else
        {
            FindMatch();
        }
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // A failed room creation starts the whole search over from the first range.
        sameRangeTry = 0;
        rangeIndex = 0;
        FindMatch();
    }
}
