/*
 * Runs the match table. Awake numbers both teams' slots and subscribes CheckVictory to every
 * slot's hero death and GameTimeout to the FSM timeout. AddPlayer fills the T1 and T2 seats and
 * starts the match for the game mode once the second seat or an AI player arrives. Deaths,
 * timeouts and disconnects all end in EndGame, which moves the FSM to EndMatch. Every later end
 * check returns early on EndMatch, so a match is settled only once. StartVictory reports ranked
 * results to GameSparks and shows the win or loss screen.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections;
using UnityEngine;

/// <summary>
/// Table controller is the main class that control the match
/// </summary>
public class TableController : MonoBehaviour
{
    /// <summary>
    /// Indicates that this match is vs IA
    /// </summary>
    public bool IAOpponent;

    /// <summary>
    /// Slots of team 1
    /// </summary>
    public Slot[] t1;

    /// <summary>
    /// Slots of team 2
    /// </summary>
    public Slot[] t2;

    /// <summary>
    /// GuildPlayer of team 1
    /// </summary>
    public GuildPlayer T1Player;

    /// <summary>
    /// GuildPlayer of team 2
    /// </summary>
    public GuildPlayer T2Player;

    public VictoryShowdown victoryShowdown;

    /// <summary>
    /// Animator of camera dolly
    /// </summary>
    public Animator dollyAnimator;

    [SerializeField]
    private DeckManager _deckManager;

    /// <summary>
    /// Scene environments
    /// </summary>
    public GameObject[] scenarios;

    public bool IsSinglePlayerMatch { get; set; }

    /// <summary>
    /// FSM state of table
    /// </summary>
    MatchFSM matchFSM;

    public GameMode gameMode;

    private bool gameEnded;

    void Awake()
    {
        t1 = TargetManager.GetAllies();
        t2 = TargetManager.GetEnemies();

        // SlotID is the index within each team's array, so both teams number their slots from 0.
        for (int i = 0; i < t1.Length; i++)
            t1[i].SlotID = i;
        for (int i = 0; i < t2.Length; i++)
            t2[i].SlotID = i;

        matchFSM = FindObjectOfType<MatchFSM>();

        SetupEvents();
    }

    void EnableScenario()
    {
        foreach (var scenario in scenarios)
        {
            scenario.SetActive(false);
        }

        // All scenarios are hidden first so that exactly one, chosen at random, is visible.
        scenarios[UnityEngine.Random.Range(0, scenarios.Length)].SetActive(true);
    }

    public virtual void OnPhotonPlayerConnected()
    {
        Debug.Log("Player Connected");
    }

    /// <summary>
    /// Adds a player to the match
    /// </summary>
    public void AddPlayer(GuildPlayer player, int tableSlot = -1)
    {
        // Table slot 1 goes to T1 and any other positive slot to T2. With no slot given, the local
        // human player takes T1 and anyone else T2.
        if (tableSlot > 0)
        {
            if (tableSlot == 1)
            {
                T1Player = player;
            }
            else
            {
                T2Player = player;
            }
        }
        else
        {
            if (player.isMine && player.IsHuman)
                T1Player = player;
            else
                T2Player = player;
        }

        // The match starts only when the second seat is filled or an AI joins. RANKED and TRAINING
        // share the same start, and any other mode starts nothing here.
        if (T2Player == player || !player.IsHuman)
        {
            switch (gameMode)
            {
                case GameMode.RANKED:
                    StartRankedGame();
                    break;
                case GameMode.TRAINING:
                    StartRankedGame();
                    break;
                case GameMode.SINGLE_PLAYER_CUSTOM_MATCH:
                    StartCustomSinglePlayerMatch();
                    break;
            }
        }
    }

    public GuildPlayer GetEnemyPlayer(bool isHuman = true)
    {
        // The default true returns T1Player and false returns T2Player.
        if (isHuman)
        {
            return T1Player;
        }
        else
        {
            return T2Player;
        }
    }

    /// <summary>
    /// Start match
    /// </summary>
    protected void StartRankedGame()
    {
        // Only the local side's heroes are set here, plus T2's when the opponent is an AI, which
        // makes T2 set twice if T2 is also local.
        if (T1Player.isMine)
        {
            T1Player.SetHeroes();
        }
        else
        {
            T2Player.SetHeroes();
        }

        if (IAOpponent)
        {
            T2Player.SetHeroes();
        }

        EnableScenario();

        matchFSM.state = FSMState.Prematch;

        StartCoroutine(AnimateCamera());

        // Analytics labels the match "Human" only when both seats are human players, and it is
        // sent only from the master client and not on the first play.
        if (PhotonNetwork.isMasterClient && !LocalGameData.GeneralData.FirstPlay)
        {
            AnalyticsController.Instance.TrackMatchAgainst(T1Player.IsHuman && T2Player.IsHuman ? "Human" : "AI");
        }
    }

    IEnumerator AnimateCamera()
    {
        yield return new WaitForSeconds(1.5f);
        dollyAnimator.Play("StartMatchCamera");
    }

    protected void StartCustomSinglePlayerMatch()
    {
        T1Player.SetHeroes();
        T2Player.SetHeroes();

        matchFSM.state = FSMState.Prematch;

        StartCoroutine(AnimateCamera());
    }

    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // A disconnect after the match has ended is ignored. Before that, the remaining local
        // player is declared the winner through T1Player.
        if (matchFSM.state == FSMState.EndMatch)
        {
            return;
        }

        victoryShowdown.OpponentLeft();

        StartCoroutine(StartVictory(T1Player));

        matchFSM.state = FSMState.EndMatch;
    }

    /// <summary>
    /// Check if victory conditions are filled
    /// </summary>
    void CheckVictory()
    {
        if (matchFSM.state == FSMState.EndMatch)
        {
            return;
        }

        int allyCount = 0;
        int enemyCount = 0;
        /* Ally team */
        for (int i = 0; i < t1.Length; i++)
        {
            if (!t1[i].heroController.heroModel.isDead)
                allyCount++;
        }
        /* Enemy team */
        for (int i = 0; i < t2.Length; i++)
        {
            if (!t2[i].heroController.heroModel.isDead)
                enemyCount++;
        }

        // One hero left on each side starts a duel. Neither count is 0 then, so the checks below
        // declare no winner.
        if (allyCount == 1 && enemyCount == 1)
        {
            victoryShowdown.StartDuel();
            matchFSM.state = FSMState.Duel;
        }

        // Both teams wiped out at once is a draw. Otherwise the side still standing wins, e.g. 0
        // allies against 2 enemies hands victory to T2Player.
        if (allyCount <= 0 && enemyCount <= 0)
        {
            DrawGame();
        }
        else
        {
            if (allyCount <= 0)
            {
                StartCoroutine(StartVictory(T2Player));
            }

            if (enemyCount <= 0)
            {
                StartCoroutine(StartVictory(T1Player));
            }
        }
    }

    void DrawGame()
    {
        EndGame();
        victoryShowdown.StartDefeat(IsSinglePlayerMatch);
    }

    IEnumerator StartVictory(GuildPlayer player)
    {
        // The match is ended first, so deaths or a timeout during the 2-second wait below return
        // early and cannot start a second result.
        EndGame();

        if (player != null && PhotonNetwork.isMasterClient && !LocalGameData.GeneralData.FirstPlay && !IsSinglePlayerMatch)
        {
            // The result is always sent from T1's point of view, and only by the master client in
            // a multiplayer match that is not the first play.
            string battleResult = player == T1Player ? "victory" : "defeat";

            new LogEventRequest()
                .SetEventKey("SEND_BATTLE_RESULT")
                .SetEventAttribute("player_1", T1Player.UserID)
                .SetEventAttribute("result", battleResult)
                .SetEventAttribute("player_2", T2Player.UserID)
                .SetEventAttribute("usedCards", _deckManager.UsedCardsIds)
                .Send((x) => {
                if (!x.HasErrors)
                {
                    LocalGameData.GeneralData.FromGSData("general", x.ScriptData);
                    LocalGameData.RankingData.FromGSData("ranking", x.ScriptData);

                    int battles = LocalGameData.RankingData.PlayerBattles;
                    // Only the first 20 battles are tracked, using the count the server sent back.
                    if (battles <= 20)
                    {
                        AnalyticsController.Instance.TrackFirstMatches(battles);
                    }
                }
                else
                {
                    Debug.LogWarning("failed getting data!!!");
                }
            });
        }

        yield return new WaitForSeconds(2f);

        if (player == T1Player)
        {
            victoryShowdown.StartVictory(IsSinglePlayerMatch);
            // Rewards are collected only on a T1 win. Draws and losses go to StartDefeat.
            GiveRewards();
        }
        else
        {
            victoryShowdown.StartDefeat(IsSinglePlayerMatch);
        }

        SceneLoader.Instance.HasBattled = true;
    }

    void GiveRewards()
    {
        // Rewards stop once RewardsWin reaches the number of RewardsResources entries, e.g. 8
        // entries allow 8 collected rewards.
        if (IsSinglePlayerMatch || LocalGameData.GeneralData.RewardsWin >= LocalGameData.GeneralData.RewardsResources.Length)
        {
            return;
        }

        new LogEventRequest().SetEventKey("COLLECT_BATTLE_REWARD").Send((x) => {
            if (!x.HasErrors)
            {
                LocalGameData.GeneralData.FromGSData("general", x.ScriptData);
                LocalGameData.CurrencyData.FromGSData("balance", x.ScriptData);

                // The RewardsWin compared here is the value just refreshed from the server
                // response.
                if (LocalGameData.GeneralData.RewardsWin == 8)
                {
                    AnalyticsController.Instance.TrackBattleRewards();
                }
            }
            else
            {
                Debug.Log("<color=purple>[WARN]</color>" + x.JSONString);
            }
        });

    }

    void GameTimeout()
    {
        victoryShowdown.StartTimeout();

        EndGame();

        int allyCount = 0;
        int enemyCount = 0;
        /* Ally team */
        for (int i = 0; i < t1.Length; i++)
        {
            if (!t1[i].heroController.heroModel.isDead)
                allyCount++;
        }
        /* Enemy team */
        for (int i = 0; i < t2.Length; i++)
        {
            if (!t2[i].heroController.heroModel.isDead)
                enemyCount++;
        }

        // A timeout is decided by alive heroes, e.g. 3 allies against 2 enemies gives T1Player the
        // win, and equal counts give a draw.
        if (allyCount == enemyCount)
        {
            DrawGame();
        }
        else if (allyCount > enemyCount)
        {
            StartCoroutine(StartVictory(T1Player));
        }
        else
        {
            StartCoroutine(StartVictory(T2Player));
        }
    }

    void EndGame()
    {
        // EndMatch is set before the slots are told, and every end check tests for it.
        matchFSM.state = FSMState.EndMatch;

        for (int i = 0; i < t1.Length; i++)
        {
            t1[i].EndGame();
        }

        for (int i = 0; i < t2.Length; i++)
        {
            t2[i].EndGame();
        }
    }

    void SetupEvents()
    {
        matchFSM.onGameTimeout += GameTimeout;
        for (int i = 0; i < t1.Length; i++)
        {
            t1[i].onSlotHeroDead += CheckVictory;
        }
        for (int i = 0; i < t2.Length; i++)
        {
            t2[i].onSlotHeroDead += CheckVictory;
        }
    }

    public void CancelMatch()
    {
        // Both seats and the AI flag are cleared so the table can be filled again through
        // AddPlayer.
        IAOpponent = false;
        if (T1Player != null)
        {
            T1Player = null;
        }
        if (T2Player != null)
        {
            T2Player = null;
        }
    }
}
